/*
 * Wraps a raw SharpDX joystick state together with the joystick's id and name, and exposes its
 * axes and sliders as floats. Each normalized property is computed on every read by dividing the
 * stored raw value by 65535. Pressed buttons are collected once, in the constructor, as zero-based
 * indices. Point-of-view values are passed through unscaled.
 */
using System;
using System.Collections.Generic;
using Tobii.Common.Mathematics;
using JoystickState = SharpDX.DirectInput.JoystickState;

namespace Tobii.Oem.Gaming.Common.Input
{
    public class DirectInputJoystickState
    {
        private JoystickState _rawState;

        public Guid JoystickId { get; private set; }
        public string JoystickName { get; private set; }

        /// <summary>
        /// Holds the zero-based indices of pressed buttons in ascending order; it is empty when no
        /// button is down.
        /// </summary>
        public List<int> PressedButtons { get; private set; }

        /// <summary>
        /// A raw X of 65535 gives 1.0, 32767 gives about 0.49999, and 0 gives 0. The same scaling
        /// applies to every vector property below.
        /// </summary>
        public Vector3 PositionNormalized { get { return ToVector3Normalized(_rawState.X, _rawState.Y, _rawState.Z); } }
        public Vector3 RotationalPositionNormalized { get { return ToVector3Normalized(_rawState.RotationX, _rawState.RotationY, _rawState.RotationZ); } }

        public Vector3 VelocityNormalized { get { return ToVector3Normalized(_rawState.VelocityX, _rawState.VelocityY, _rawState.VelocityZ); } }
        public Vector3 AngularVelocityNormalized { get { return ToVector3Normalized(_rawState.AngularVelocityX, _rawState.AngularVelocityY, _rawState.AngularVelocityZ); } }

        public Vector3 AccelerationNormalized { get { return ToVector3Normalized(_rawState.AccelerationX, _rawState.AccelerationY, _rawState.AccelerationZ); } }
        public Vector3 AngularAccelerationNormalized { get { return ToVector3Normalized(_rawState.AngularAccelerationX, _rawState.AngularAccelerationY, _rawState.AngularAccelerationZ); } }

        public Vector3 ForceNormalized { get { return ToVector3Normalized(_rawState.ForceX, _rawState.ForceY, _rawState.ForceZ); } }
        public Vector3 TorqueNormalized { get { return ToVector3Normalized(_rawState.TorqueX, _rawState.TorqueY, _rawState.TorqueZ); } }
        
        /// <summary>
        /// Returned as the raw integer, with no scaling.
        /// </summary>
        public int PointOfViewController0 { get { return _rawState.PointOfViewControllers[0]; } }
        public int PointOfViewController1 { get { return _rawState.PointOfViewControllers[1]; } }
        public int PointOfViewController2 { get { return _rawState.PointOfViewControllers[2]; } }
        public int PointOfViewController3 { get { return _rawState.PointOfViewControllers[3]; } }

        /// <summary>
        /// A raw slider value of 16384 gives about 0.25.
        /// </summary>
        public float Slider0Normalized { get { return ToSliderNormalized(_rawState.Sliders[0]); } }
        public float Slider1Normalized { get { return ToSliderNormalized(_rawState.Sliders[1]); } }

        public float VelocitySlider0Normalized { get { return ToSliderNormalized(_rawState.VelocitySliders[0]); } }
        public float VelocitySlider1Normalized { get { return ToSliderNormalized(_rawState.VelocitySliders[1]); } }

        public float AccelerationSlider0Normalized { get { return ToSliderNormalized(_rawState.AccelerationSliders[0]); } }
        public float AccelerationSlider1Normalized { get { return ToSliderNormalized(_rawState.AccelerationSliders[1]); } }

        public float ForceSlider0Normalized { get { return ToSliderNormalized(_rawState.ForceSliders[0]); } }
        public float ForceSlider1Normalized { get { return ToSliderNormalized(_rawState.ForceSliders[1]); } }


        public DirectInputJoystickState(Guid joystickId, string joystickName, JoystickState rawState)
        {
            _rawState = rawState;
            JoystickId = joystickId;
            JoystickName = joystickName;

            PressedButtons = new List<int>();
            // Walks every button slot so that the list order matches the button index order.
            for (int i = 0; i < rawState.Buttons.Length; i++)
            {
                if (rawState.Buttons[i])
                {
                    PressedButtons.Add(i);
                }
            }
        }

        /// <summary>
        /// Does a linear search of PressedButtons, so a negative or out-of-range index simply
        /// returns false.
        /// </summary>
        public bool IsButtonPressed(int button) {
            return PressedButtons.Contains(button);
        }

        /// <summary>
        /// Each component is scaled on its own. For example, (65535, 0, 32767) becomes about (1.0,
        /// 0, 0.49999).
        /// </summary>
        private static Vector3 ToVector3Normalized(int x, int y, int z) {
            //Since all values are 16-bit they can have a max value of 65535.
            return new Vector3(x / (1.0f * UInt16.MaxValue), y / (1.0f * UInt16.MaxValue), z / (1.0f * UInt16.MaxValue));
        }

        /// <summary>
        /// Uses the same 65535 divisor as the vector axes.
        /// </summary>
        private static float ToSliderNormalized(int stateValue) {
            return stateValue / (1.0f * UInt16.MaxValue);
        }
    }
}
