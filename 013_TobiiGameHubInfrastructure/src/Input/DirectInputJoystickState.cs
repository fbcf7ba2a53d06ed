/*
 * Wraps one SharpDX joystick snapshot together with its device id and name. The indices of pressed
 * buttons are recorded once, at construction. Each axis and slider property divides the kept raw
 * value by 65535 on every read, and the point-of-view values pass through unscaled. No value is
 * cached except the button list.
 */
using System.Collections.Generic;
using System.Numerics;

namespace Tobii.GameHub.Infrastructure.Input
{
    public class DirectInputJoystickState
    {
        private readonly SharpDX.DirectInput.JoystickState _rawState;

        public DirectInputJoystickState(System.Guid joystickId, string joystickName, SharpDX.DirectInput.JoystickState rawState)
        {
            _rawState = rawState;
            JoystickId = joystickId;
            JoystickName = joystickName;

            // Buttons are stored as zero-based indices, so a snapshot with buttons 0 and 3 held
            // gives [0, 3]. The list is empty when nothing is held.
            PressedButtons = new List<int>();

            for (var index = 0; index < rawState.Buttons.Length; ++index)
            {
                if (rawState.Buttons[index])
                {
                    PressedButtons.Add(index);
                }
            }
        }

        /// <summary>
        /// Each component is the raw value divided by 65535, so 65535 gives 1.0 and 32767 gives
        /// about 0.49999. The result lies between 0 and 1 only when the raw values lie between 0
        /// and 65535.
        /// </summary>
        public Vector3 PositionNormalized =>
            ToVector3Normalized(_rawState.X, _rawState.Y, _rawState.Z);

        public Vector3 RotationalPositionNormalized =>
            ToVector3Normalized(_rawState.RotationX, _rawState.RotationY, _rawState.RotationZ);

        public Vector3 VelocityNormalized =>
            ToVector3Normalized(_rawState.VelocityX, _rawState.VelocityY, _rawState.VelocityZ);

        public Vector3 AngularVelocityNormalized =>
            ToVector3Normalized(_rawState.AngularVelocityX, _rawState.AngularVelocityY, _rawState.AngularVelocityZ);

        public Vector3 AccelerationNormalized =>
            ToVector3Normalized(_rawState.AccelerationX, _rawState.AccelerationY, _rawState.AccelerationZ);

        public Vector3 AngularAccelerationNormalized =>
            ToVector3Normalized(_rawState.AngularAccelerationX, _rawState.AngularAccelerationY, _rawState.AngularAccelerationZ);

        public Vector3 ForceNormalized =>
            ToVector3Normalized(_rawState.ForceX, _rawState.ForceY, _rawState.ForceZ);

        public Vector3 TorqueNormalized =>
            ToVector3Normalized(_rawState.TorqueX, _rawState.TorqueY, _rawState.TorqueZ);

        /// <summary>
        /// Point-of-view values are returned as read, without scaling, from array indices 0 to 3 of
        /// the snapshot.
        /// </summary>
        public int PointOfViewController0 => _rawState.PointOfViewControllers[0];
        public int PointOfViewController1 => _rawState.PointOfViewControllers[1];
        public int PointOfViewController2 => _rawState.PointOfViewControllers[2];
        public int PointOfViewController3 => _rawState.PointOfViewControllers[3];
        /// <summary>
        /// Sliders use the same division by 65535 as the axes.
        /// </summary>
        public float Slider0Normalized => ToSliderNormalized(_rawState.Sliders[0]);
        public float Slider1Normalized => ToSliderNormalized(_rawState.Sliders[1]);
        public float VelocitySlider0Normalized => ToSliderNormalized(_rawState.VelocitySliders[0]);
        public float VelocitySlider1Normalized => ToSliderNormalized(_rawState.VelocitySliders[1]);
        public float AccelerationSlider0Normalized => ToSliderNormalized(_rawState.AccelerationSliders[0]);
        public float AccelerationSlider1Normalized => ToSliderNormalized(_rawState.AccelerationSliders[1]);
        public float ForceSlider0Normalized => ToSliderNormalized(_rawState.ForceSliders[0]);
        public float ForceSlider1Normalized => ToSliderNormalized(_rawState.ForceSliders[1]);
        public System.Guid JoystickId { get; }
        public string JoystickName { get; }
        public List<int> PressedButtons { get; }

        /// <summary>
        /// Searches the list built in the constructor, so the answer reflects this snapshot only.
        /// </summary>
        public bool IsButtonPressed(int button)
        {
            return PressedButtons.Contains(button);
        }

        #region Private methods

        private static Vector3 ToVector3Normalized(int x, int y, int z)
        {
            return new Vector3(
                x / 65535f,
                y / 65535f,
                z / 65535f);
        }

        /// <summary>
        /// Shared by all eight slider properties.
        /// </summary>
        private static float ToSliderNormalized(int stateValue)
        {
            return stateValue / 65535f;
        }

        #endregion

    }
}
