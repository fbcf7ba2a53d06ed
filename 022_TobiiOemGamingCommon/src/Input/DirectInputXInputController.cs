/*
 * Reads an XInput-class game controller through DirectInput and turns each polled JoystickState
 * into button, stick and trigger events. TestForDevice finds an attached game controller whose
 * product GUID is in the XInput device list, then creates and acquires it for the current window.
 * DevicePluggedOut releases the controller only once it has vanished from enumeration.
 * RefreshState compares each new state with the previous one to raise events, then keeps it as the
 * baseline that the public position properties also read. USB, window handle and focus
 * notifications drive the find, release and reacquire steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using SharpDX.DirectInput;
using Tobii.Common.Logging;
using Tobii.Common.Mathematics;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Input.Events;
using Tobii.Oem.Gaming.Common.Input.Notification;

namespace Tobii.Oem.Gaming.Common.Input
{
    public class DirectInputXInputController : DirectInputDevice, IXInputController
    {
        /// <summary>
        /// Keeps the instance GUID so DevicePluggedOut can check whether this exact device is still
        /// enumerated.
        /// </summary>
        private Guid _joystickGuid;
        private SharpDX.DirectInput.Joystick _joystick;
        private JoystickState _previousJoystickState;

        public event EventHandler<XInputControllerButtonEventArgs> ButtonDown = (a, b) => { };
        public event EventHandler<XInputControllerButtonEventArgs> ButtonUp = (a, b) => { };
        public event EventHandler<XInputControllerStickEventArgs> LeftStickMoved = (a, b) => { };
        public event EventHandler<XInputControllerStickEventArgs> RightStickMoved = (a, b) => { };
        public event EventHandler<XInputControllerTriggerEventArgs> LeftTriggerMoved = (a, b) => { };
        public event EventHandler<XInputControllerTriggerEventArgs> RightTriggerMoved = (a, b) => { };

        public DirectInputXInputController(DirectInput directInput,
                                            IUsbNotifier usbNotifier,
                                            IWindowHandleNotifier windowHandleNotifier,
                                            IFocusNotifier focusNotifier)
            : base(directInput, windowHandleNotifier, focusNotifier, usbNotifier)
        {
            PressedButtons = new List<XInputControllerButton>();
            _joystick = null;
            TestForDevice();
        }

        public List<XInputControllerButton> PressedButtons { get; private set; }
        /// <summary>
        /// The four position properties read the last polled state. They change only when
        /// RefreshState runs, and they need one successful poll before there is a state to read.
        /// </summary>
        public Vector2 LeftStickPositionNormalized
        {
            get
            {
                return GetLeftStickPositionNormalized(_previousJoystickState);
            }
        }
        public Vector2 RightStickPositionNormalized
        {
            get
            {
                return GetRightStickPositionNormalized(_previousJoystickState);
            }
        }
        public float LeftTriggerPositionNormalized
        {
            get
            {
                return GetLeftTriggerPositionNormalized(_previousJoystickState);
            }
        }
        public float RightTriggerPositionNormalized
        {
            get
            {
                return GetRightTriggerPositionNormalized(_previousJoystickState);
            }
        }
        /// <summary>
        /// True while a joystick object is held, including while its state reads are failing.
        /// </summary>
        public bool IsPluggedIn
        {
            get { return _joystick != null; }
        }

        public bool IsButtonPressed(XInputControllerButton button)
        {
            return PressedButtons.Contains(button);
        }

        protected override void NewWindowHandleDetected()
        {
            base.NewWindowHandleDetected();
            TestForDevice();
        }

        /// <summary>
        /// Discards the joystick and searches again from scratch, clearing PressedButtons without
        /// raising ButtonUp. _previousJoystickState is kept, so the next poll compares against the
        /// last state read before the focus change.
        /// </summary>
        protected override void WindowFocusDetected()
        {
            base.WindowFocusDetected();
            if (_joystick != null)
            {
                _joystick.Unacquire();
                _joystick.Dispose();
                _joystick = null;
            }
            PressedButtons = new List<XInputControllerButton>();
            TestForDevice();
        }

        /// <summary>
        /// Blocks the notifying thread for one second before enumerating; TestForDevice does
        /// nothing if a controller is already held.
        /// </summary>
        protected override void UsbDeviceAttachedDetected()
        {
            base.UsbDeviceAttachedDetected();
            Thread.Sleep(1000);
            TestForDevice();
        }

        /// <summary>
        /// After a 100 ms wait, the controller is released only if its own instance GUID is gone,
        /// so unplugging some other USB device leaves it in place.
        /// </summary>
        protected override void UsbDeviceDetachedDetected()
        {
            base.UsbDeviceDetachedDetected();
            Thread.Sleep(100);
            DevicePluggedOut();
        }

        protected override void RefreshState()
        {
            // With no controller held, the poll does nothing and raises no events.
            if (_joystick.IsNotNull())
            {
                var joystickState = new JoystickState();
                try
                {
                    _joystick.GetCurrentState(ref joystickState);
                }
                catch
                {
                    // A failed read is treated as a possible unplug; the controller is released
                    // only if it is no longer enumerated, and re-acquired otherwise.
                    DevicePluggedOut();
                    if (_joystick != null)
                    {
                        try
                        {
                            // A controller that is still enumerated is re-acquired; a
                            // SharpDXException here is ignored, and polling stays enabled so the
                            // next poll tries the read again.
                            _joystick.Acquire();
                        }
                        catch (SharpDX.SharpDXException)
                        {
                        }
                    }
                    return;
                }

                // The first state becomes the baseline, so no button or movement events fire on
                // the first poll.
                if (_previousJoystickState.IsNull())
                {
                    _previousJoystickState = joystickState;
                }

                var pressedButtons = new List<XInputControllerButton>();
                // Casts each integer from 0 to the member count minus one to the enum, so this
                // relies on the members being numbered from 0 without gaps. None is among them and
                // always reads as released.
                var numberOfButtons = Enum.GetValues(typeof(XInputControllerButton)).Length;
                for (int i = 0; i < numberOfButtons; i++)
                {
                    var button = (XInputControllerButton)i;
                    bool isButtonPressed = IsButtonPressed(button, joystickState);

                    if (isButtonPressed)
                    {
                        pressedButtons.Add(button);
                    }
                    if (isButtonPressed && (!IsButtonPressed(button, _previousJoystickState)))
                    {
                        ButtonDown(this, new XInputControllerButtonEventArgs(button));
                    }
                    if ((!isButtonPressed) && IsButtonPressed(button, _previousJoystickState))
                    {
                        ButtonUp(this, new XInputControllerButtonEventArgs(button));
                    }
                }
                // Set after the events, so ButtonDown and ButtonUp handlers see the previous
                // poll's list.
                PressedButtons = pressedButtons;

                var leftStickPosition = GetLeftStickPositionNormalized(joystickState);
                var rightStickPosition = GetRightStickPositionNormalized(joystickState);
                var leftTriggerPosition = GetLeftTriggerPositionNormalized(joystickState);
                var rightTriggerPosition = GetRightTriggerPositionNormalized(joystickState);

                // Sticks compare whole vectors exactly, so any change in a raw axis value raises
                // an event; triggers instead require a difference above float.Epsilon.
                if (leftStickPosition != GetLeftStickPositionNormalized(_previousJoystickState))
                {
                    LeftStickMoved(this, new XInputControllerStickEventArgs(leftStickPosition));
                }
                if (rightStickPosition != GetRightStickPositionNormalized(_previousJoystickState))
                {
                    RightStickMoved(this, new XInputControllerStickEventArgs(rightStickPosition));
                }
                if (Math.Abs(leftTriggerPosition - GetLeftTriggerPositionNormalized(_previousJoystickState)) > float.Epsilon)
                {
                    LeftTriggerMoved(this, new XInputControllerTriggerEventArgs(leftTriggerPosition));
                }
                if (Math.Abs(rightTriggerPosition - GetRightTriggerPositionNormalized(_previousJoystickState)) > float.Epsilon)
                {
                    RightTriggerMoved(this, new XInputControllerTriggerEventArgs(rightTriggerPosition));
                }

                _previousJoystickState = joystickState;
            }
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            if (_joystick != null)
            {
                _joystick.Unacquire();
                _joystick.Dispose();
            }
        }

        private void TestForDevice()
        {
            if (_joystick.IsNull())
            {
                var xInputDeviceGuids = XInputHelper.GetAllXInputDeviceGuids();
                // The string from GetData1 on each product GUID is matched case-insensitively
                // against the XInput list, and the first matching attached controller is used.
                if (xInputDeviceGuids.Any())
                {
                    var deviceInstance =
                        DirectInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly)
                        .FirstOrDefault(directInputDevice => xInputDeviceGuids.Contains(directInputDevice.ProductGuid.GetData1(), StringComparer.OrdinalIgnoreCase));

                    if (deviceInstance.IsNotNull())
                    {
                        _joystick = new SharpDX.DirectInput.Joystick(DirectInput, deviceInstance.InstanceGuid);
                        _joystickGuid = deviceInstance.InstanceGuid;
                        ReacquireDevice();
                    }
                }
            }
        }

        private void ReacquireDevice()
        {
            if (_joystick == null)
            {
                return;
            }

            lock (ThreadLock)
            {
                // Unacquire comes first because the cooperative level cannot change while the
                // device is acquired; acquiring then re-enables polling.
                _joystick.Unacquire();
                _joystick.SetCooperativeLevel(WindowHandleNotifier.CurrentWindowHandle, CooperativeLevel.NonExclusive | CooperativeLevel.Background);
                _joystick.Acquire();

                this.LogInfo("XInput controller acquired!");
                EnableRefresh();
            }
        }

        private void DevicePluggedOut()
        {
            if (_joystick == null)
            {
                return;
            }

            var xInputDevice =
                DirectInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AttachedOnly)
                    .FirstOrDefault(directInputDevice => directInputDevice.InstanceGuid.Equals(_joystickGuid));

            // A device still listed under the saved instance GUID is present, so nothing is
            // released.
            if (xInputDevice != null)
            {
                return;
            }

            this.LogInfo("XInput controller unplugged!");
            _joystick.Unacquire();
            _joystick.Dispose();
            _joystick = null;
            // Let's clear the state
            PressedButtons = new List<XInputControllerButton>();
            DisableRefresh();
        }

        /// <summary>
        /// Point-of-view values are hundredths of a degree clockwise from up, so 0 is up, 4500
        /// up-right, 9000 right and 31500 up-left. A centred hat matches none of these, and only
        /// the first hat is read.
        /// </summary>
        private static bool IsButtonPressed(XInputControllerButton button, JoystickState state)
        {
            switch (button)
            {
                case XInputControllerButton.None:
                    return false;
                case XInputControllerButton.DPadUp:
                    return (state.PointOfViewControllers[0] == 0);
                case XInputControllerButton.DPadRight:
                    return (state.PointOfViewControllers[0] == 9000);
                case XInputControllerButton.DPadDown:
                    return (state.PointOfViewControllers[0] == 18000);
                case XInputControllerButton.DPadLeft:
                    return (state.PointOfViewControllers[0] == 27000);
                case XInputControllerButton.DPadUpLeft:
                    return (state.PointOfViewControllers[0] == 31500);
                case XInputControllerButton.DPadRightUp:
                    return (state.PointOfViewControllers[0] == 4500);
                case XInputControllerButton.DPadDownLeft:
                    return (state.PointOfViewControllers[0] == 22500);
                case XInputControllerButton.DPadRightDown:
                    return (state.PointOfViewControllers[0] == 13500);

                case XInputControllerButton.LeftTrigger:
                    // Both triggers share the Z axis, centred near 32767.5. Left counts as pressed
                    // above 39320.5, right below 26213.5, which are 20 percent of full travel
                    // either side of centre. A Z of exactly 0 is a full right trigger press.
                    return (state.Z != 0 && state.Z > 39320.5);
                case XInputControllerButton.RightTrigger:
                    return (state.Z < 26213.5);
                default:
                    // A to RightStickButton read joystick buttons 0 to 9 through the index table.
                    return state.Buttons[DirectInputMapper.XInputControllerButtonToButtonIndex(button)];
            }
        }

        /// <summary>
        /// Maps the raw 0 to 65535 axis range onto -1 to 1: X=0 gives -1, 65535 gives 1, and 32767
        /// gives about -0.00002, so a centred stick is not exactly zero.
        /// </summary>
        private static Vector2 GetLeftStickPositionNormalized(JoystickState state)
        {
            double x = ((state.X / 65535.0f) - 0.5) * 2;
            double y = ((state.Y / 65535.0f) - 0.5) * 2;
            return new Vector2(x, y);
        }

        /// <summary>
        /// Same mapping as the left stick, applied to RotationX and RotationY.
        /// </summary>
        private static Vector2 GetRightStickPositionNormalized(JoystickState state)
        {
            double x = ((state.RotationX / 65535.0f) - 0.5) * 2;
            double y = ((state.RotationY / 65535.0f) - 0.5) * 2;
            return new Vector2(x, y);
        }

        /// <summary>
        /// Uses only the half of Z above centre: Z=65535 gives (65535 - 32767.5) / 32767.5 = 1, and
        /// any Z at or below 32767.5 clamps to 0.
        /// </summary>
        private static float GetLeftTriggerPositionNormalized(JoystickState state)
        {
            var a = (float)state.Z;
            a -= 32767.5f * 1;
            if (a < 0) { a = 0.0f; }
            return a / 32767.5f;
        }

        /// <summary>
        /// Mirrors the left trigger on the lower half of Z: Z=0 gives 1, Z=16383.75 gives 0.5, and
        /// anything at or above 32767.5 clamps to 0.
        /// </summary>
        private static float GetRightTriggerPositionNormalized(JoystickState state)
        {
            var a = (float)state.Z;
            if (a > 32767.5f) { a = 32767.5f; }
            return ((32767.5f - a) / 32767.5f);
        }
    }
}
