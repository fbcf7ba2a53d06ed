/*
 * Event data for a joystick slider: the joystick's Guid is fixed at construction, while handlers
 * can still reassign the slider position.
 */
using System;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public class JoystickSliderEventArgs : EventArgs
    {
        public Guid JoystickId { get; private set; }
        public float SliderPositionNormalized { get; set; }

        public JoystickSliderEventArgs(Guid joystickId, float sliderPositionNormalized)
        {
            JoystickId = joystickId;
            SliderPositionNormalized = sliderPositionNormalized;
        }
    }
}
