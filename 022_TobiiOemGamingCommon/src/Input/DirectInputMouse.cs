/*
 * Polls a DirectInput mouse and turns each snapshot into button, movement and wheel events.
 * DirectInputMapper translates DirectInput button indices to and from the mouse and controller
 * button enums. Each RefreshState call reads a MouseState under ThreadLock and compares it with
 * the previous snapshot to find press and release edges. It also adds the relative X and Y to a
 * running position, then keeps the snapshot for the next call. Window handle and focus
 * notifications run ReacquireDevice, which binds the device to the current window and re-enables
 * polling; a failed read turns polling off until that happens.
 */
using System;
using System.Collections.Generic;
using SharpDX.DirectInput;
using Tobii.Common.Logging;
using Tobii.Common.Mathematics;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Input.Events;
using Tobii.Oem.Gaming.Common.Input.Notification;

namespace Tobii.Oem.Gaming.Common.Input
{
    /// <summary>
    /// The reverse tables are filled from the forward ones in the static constructor. Each forward
    /// table must therefore map to distinct values, or Add throws and the type fails to initialize.
    /// </summary>
    internal static class DirectInputMapper
    {
        private static readonly Dictionary<int, XInputControllerButton> ButtonIndexToXInputControllerButtons;
        private static readonly Dictionary<int, MouseButton> ButtonIndexToMouseButtons;

        private static readonly Dictionary<XInputControllerButton, int> XInputControllerButtonsToButtonIndex;
        private static readonly Dictionary<MouseButton, int> MouseButtonsToButtonIndex;

        static DirectInputMapper()
        {
            // Covers joystick button indices 0 to 9 only; D-pad and trigger members have no entry
            // because DirectInputXInputController reads them from the POV hat and the Z axis.
            ButtonIndexToXInputControllerButtons = new Dictionary<int, XInputControllerButton>
            {
                { 0, XInputControllerButton.A },
                { 1, XInputControllerButton.B },
                { 2, XInputControllerButton.X },
                { 3, XInputControllerButton.Y },
                { 4, XInputControllerButton.LeftBumper },
                { 5, XInputControllerButton.RightBumper },
                { 6, XInputControllerButton.Back },
                { 7, XInputControllerButton.Start },
                { 8, XInputControllerButton.LeftStickButton },
                { 9, XInputControllerButton.RightStickButton }
            };
            ButtonIndexToMouseButtons = new Dictionary<int, MouseButton>
            {
                 { 0, MouseButton.Left },
                 { 1, MouseButton.Right },
                 { 2, MouseButton.Middle },
                 { 3, MouseButton.XButton1 },
                 { 4, MouseButton.XButton2 }
            };

            XInputControllerButtonsToButtonIndex = new Dictionary<XInputControllerButton, int>();
            MouseButtonsToButtonIndex = new Dictionary<MouseButton, int>();

            foreach (var b in ButtonIndexToXInputControllerButtons)
            {
                XInputControllerButtonsToButtonIndex.Add(b.Value, b.Key);
            }
            foreach (var b in ButtonIndexToMouseButtons)
            {
                MouseButtonsToButtonIndex.Add(b.Value, b.Key);
            }
        }

        /// <summary>
        /// Returns -42 for a button with no index, such as any D-pad or trigger member; ContainsKey
        /// guards the indexer, so an unmapped key never throws here.
        /// </summary>
        public static int XInputControllerButtonToButtonIndex(XInputControllerButton button)
        {
            if (XInputControllerButtonsToButtonIndex.ContainsKey(button))
            {
                return XInputControllerButtonsToButtonIndex[button];
            }
            return -42;
        }

        /// <summary>
        /// Unknown indices, for example 10 or -1, give XInputControllerButton.None rather than
        /// throwing.
        /// </summary>
        public static XInputControllerButton ButtonIndexToXInputControllerButton(int buttonIndex)
        {
            if (ButtonIndexToXInputControllerButtons.ContainsKey(buttonIndex))
            {
                return ButtonIndexToXInputControllerButtons[buttonIndex];
            }
            return XInputControllerButton.None;
        }

        public static int MouseButtonToButtonIndex(MouseButton button)
        {
            if (MouseButtonsToButtonIndex.ContainsKey(button))
            {
                return MouseButtonsToButtonIndex[button];
            }
            return -42;
        }

        /// <summary>
        /// Any index above 4 comes back as MouseButton.None.
        /// </summary>
        public static MouseButton ButtonIndexToMouseButton(int buttonIndex)
        {
            if (ButtonIndexToMouseButtons.ContainsKey(buttonIndex))
            {
                return ButtonIndexToMouseButtons[buttonIndex];
            }
            return MouseButton.None;
        }
    }

    public class DirectInputMouse : DirectInputDevice, IMouse
    {
        private readonly Mouse _mouse;
        private MouseState _previousMouseState;
        private Vector2 _position;

        public event EventHandler<MouseButtonEventArgs> MouseDown = (a, b) => { };
        public event EventHandler<MouseButtonEventArgs> MouseUp = (a, b) => { };
        public event EventHandler<MouseMoveEventArgs> MouseMove = (a, b) => { };
        public event EventHandler<MouseWheelEventArgs> MouseWheel = (a, b) => { };

        /// <summary>
        /// Acquires at once only if a window handle already exists; otherwise polling starts when a
        /// later window handle or focus notification reaches ReacquireDevice and EnableRefresh.
        /// </summary>
        public DirectInputMouse(DirectInput directInput,
                                IUsbNotifier usbNotifier,
                                IWindowHandleNotifier windowHandleNotifier,
                                IFocusNotifier focusNotifier)
            : base(directInput, windowHandleNotifier, focusNotifier, usbNotifier)
        {
            PressedButtons = new List<MouseButton>();
            _mouse = new Mouse(directInput);

            if (WindowHandleNotifier.CurrentWindowHandle != IntPtr.Zero)
            {
                ReacquireDevice();
            }
        }

        public Vector2 CurrentMousePosition
        {
            get
            {
                // Reports the summed movement, which DirectInput gives as axis data rather than
                // screen coordinates.
                return _position;
            }
        }

        public List<MouseButton> PressedButtons { get; private set; }

        public bool IsMouseButtonPressed(MouseButton mouseButton)
        {
            return PressedButtons.Contains(mouseButton);
        }

        protected override void RefreshState()
        {
            var state = new MouseState();
            // Only the device read is locked, so it cannot overlap ReacquireDevice changing the
            // device's binding; the events below are raised outside the lock.
            lock (ThreadLock)
            {
                try
                {
                    _mouse.GetCurrentState(ref state);
                }
                catch (Exception e)
                {
                    this.LogWarning("Could not get keyboard state! " + e);
                    // Polling stays off until a window handle or focus notification calls
                    // ReacquireDevice again.
                    DisableRefresh();
                    return;
                }
            }

            // On the first snapshot the previous state is the new state itself, so no MouseDown or
            // MouseUp fires even if a button is already held.
            if (_previousMouseState == null)
            {
                _previousMouseState = state;
            }

            // In relative axis mode X and Y are the movement since the last poll, so the position
            // is their running sum.
            Vector2 previousPosition = _position;
            _position = new Vector2(_position.X + state.X, _position.Y + state.Y);
            Vector2 position = _position;

            var buttons = new List<MouseButton>();
            // Each button slot is compared with the same slot of the previous state: false to true
            // raises MouseDown, true to false raises MouseUp, and both carry the accumulated
            // position. Slots with no mapping are reported as MouseButton.None.
            for (int i = 0; i < state.Buttons.Length; i++)
            {
                MouseButton button = DirectInputMapper.ButtonIndexToMouseButton(i);
                if (state.Buttons[i]) { buttons.Add(button); }
                if (state.Buttons[i] && (!_previousMouseState.Buttons[i]))
                {
                    MouseDown(this, new MouseButtonEventArgs(position, button, true));
                }
                if ((!state.Buttons[i]) && _previousMouseState.Buttons[i])
                {
                    MouseUp(this, new MouseButtonEventArgs(position, button, false));
                }
            }

            // Assigned only after the loop, so MouseDown and MouseUp handlers still see the
            // previous poll's list.
            PressedButtons = buttons;

            if (position != previousPosition)
            {
                // Example: a previous position of (10, 5) with state X=3, Y=-2 gives position (13,
                // 3) and a delta of (3, -2).
                MouseMove(this, new MouseMoveEventArgs(position, position - previousPosition));
            }

            if (state.Z != 0)
            {
                MouseWheel(this, new MouseWheelEventArgs(position, state.Z));
            }

            _previousMouseState = state;
        }

        protected override void NewWindowHandleDetected()
        {
            base.NewWindowHandleDetected();
            ReacquireDevice();
        }

        protected override void WindowFocusDetected()
        {
            base.WindowFocusDetected();
            ReacquireDevice();
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            if (_mouse.IsNotNull())
            {
                _mouse.Unacquire();
                _mouse.Dispose();
            }
        }
        /// <summary>
        /// Unacquire comes first because DirectInput does not let the cooperative level change on
        /// an acquired device. NonExclusive with Background lets the mouse be read while another
        /// window has focus.
        /// </summary>
        private void ReacquireDevice()
        {
            lock (ThreadLock)
            {
                _mouse.Unacquire();
                _mouse.SetCooperativeLevel(WindowHandleNotifier.CurrentWindowHandle, CooperativeLevel.NonExclusive | CooperativeLevel.Background);
                _mouse.Acquire();

                EnableRefresh();
            }
        }
    }
}
