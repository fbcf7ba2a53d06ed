/*
 * Reads the keyboard through DirectInput and turns each poll into KeyDown and KeyUp events for
 * keys that changed since the previous poll. ReacquireDevice acquires the single device
 * non-exclusively in the background against the current window handle and enables refresh. A
 * failed read disables refresh until a focus or window-handle notification reacquires the device.
 */
namespace Tobii.Oem.Gaming.Common.Input
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Extensions;
    using Notification;
    using Events;

    using SharpDX;
    using SharpDX.DirectInput;
    using Tobii.Common.Logging;

    public class DirectInputKeyboard : DirectInputDevice, IKeyboard
    {
        private readonly Keyboard _keyboard;
        /// <summary>
        /// Baseline for the next comparison, which PressedKeys and IsPressed read from; it is null
        /// until the first successful RefreshState.
        /// </summary>
        private KeyboardState _previousKeyboardState;

        public DirectInputKeyboard(
            DirectInput directInput, 
            IUsbNotifier usbNotifier, 
            IWindowHandleNotifier windowHandleNotifier, 
            IFocusNotifier focusNotifier)
            : base(directInput, windowHandleNotifier, focusNotifier, usbNotifier)
        {
            _keyboard = new Keyboard(directInput);

            // With no window handle yet, the keyboard stays unacquired and unpolled until
            // NewWindowHandleDetected reacquires it.
            if (WindowHandleNotifier.CurrentWindowHandle != IntPtr.Zero)
            {
                ReacquireDevice();
            }
        }

        public event EventHandler<KeyEventArgs> KeyDown = (a, b) => { };
        public event EventHandler<KeyEventArgs> KeyUp = (a, b) => { };

        public List<Key> PressedKeys
        {
            get { return _previousKeyboardState.PressedKeys; }
        }

        public bool IsPressed(Key key)
        {
            return PressedKeys.Contains(key);
        }

        protected override void RefreshState()
        {
            var currentKeyboardState = new KeyboardState();

            lock (ThreadLock)
            {
                try
                {
                    _keyboard.GetCurrentState(ref currentKeyboardState);
                }
                catch (Exception e)
                {
                    this.LogWarning("Could not get keyboard state! " + e);
                    // Refresh stays off after a failed read until ReacquireDevice runs on a focus
                    // or window-handle notification.
                    DisableRefresh();
                    return;
                }
            }

            // The first successful read becomes its own baseline, so keys already held raise no
            // KeyDown.
            if (_previousKeyboardState == null)
            {
                _previousKeyboardState = currentKeyboardState;
            }

            // Events are raised outside ThreadLock; previous {A, Shift} and current {Shift, B}
            // raise KeyDown for B, then KeyUp for A.
            foreach (var pressedKey in currentKeyboardState.PressedKeys.Where(key => !_previousKeyboardState.IsPressed(key)))
            {
                KeyDown(this, new KeyEventArgs(pressedKey));
            }

            foreach (var notPressedKey in _previousKeyboardState.PressedKeys.Where(key => !currentKeyboardState.IsPressed(key)))
            {
                KeyUp(this, new KeyEventArgs(notPressedKey));
            }

            _previousKeyboardState = currentKeyboardState;
        }

        protected override void WindowFocusDetected()
        {
            base.WindowFocusDetected();
            ReacquireDevice();
        }

        protected override void NewWindowHandleDetected()
        {
            base.NewWindowHandleDetected();
            ReacquireDevice();
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            if (_keyboard.IsNotNull())
            {
                _keyboard.Unacquire();
                _keyboard.Dispose();
            }
        }

        private void ReacquireDevice()
        {
            lock (ThreadLock)
            {
                // Unacquire comes first because DirectInput rejects SetCooperativeLevel on an
                // acquired device; EnableRefresh also restarts polling that a failed read turned
                // off.
                _keyboard.Unacquire();
                _keyboard.SetCooperativeLevel(WindowHandleNotifier.CurrentWindowHandle, CooperativeLevel.NonExclusive | CooperativeLevel.Background);
                _keyboard.Acquire();
                EnableRefresh();
            }
        }
    }
}
