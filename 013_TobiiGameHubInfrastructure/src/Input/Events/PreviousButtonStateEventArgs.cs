/*
 * Event payloads for joystick analog input, each pairing the joystick's Guid with one reading: a
 * three-axis vector, a normalized slider position, or a point-of-view value.
 */
using System;
using System.Numerics;

namespace Tobii.GameHub.Infrastructure.Input.Events
{
    public class JoystickVector3EventArgs : EventArgs
    {
        public JoystickVector3EventArgs(Guid joystickId, Vector3 vector)
        {
            JoystickId = joystickId;
            Vector = vector;
        }
        public Guid JoystickId { get; }

        /// <summary>
        /// The reading has a public setter, while JoystickId is fixed once constructed.
        /// </summary>
        public Vector3 Vector { get; set; }

    }

    public class JoystickSliderEventArgs : EventArgs
    {
        public JoystickSliderEventArgs(Guid joystickId, float sliderPositionNormalized)
        {
            JoystickId = joystickId;
            SliderPositionNormalized = sliderPositionNormalized;
        }

        public Guid JoystickId { get; }

        public float SliderPositionNormalized { get; set; }
    }

    public class JoystickPointOfViewControllerEventArgs : EventArgs
    {
        public JoystickPointOfViewControllerEventArgs(Guid joystickId, int pointOfView)
        {
            JoystickId = joystickId;
            PointOfView = pointOfView;
        }

        public Guid JoystickId { get; }

        /// <summary>
        /// Holds the raw int given to the constructor; no range check is made here.
        /// </summary>
        public int PointOfView { get; set; }
    }
}
