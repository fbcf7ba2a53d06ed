/*
 * Polls a DirectInput keyboard and turns the difference between two successive snapshots into
 * KeyDown and KeyUp events. Each read, release and re-acquire takes the DirectInputManager lock,
 * so none of them overlaps the mouse's locked DirectInput calls. The device is re-acquired against
 * the current window handle when a new handle or window focus is reported, and once at
 * construction if a handle already exists. ReacquireDevice is the only place that calls
 * EnableRefresh, while a failed read calls DisableRefresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharpDX.DirectInput;
using Tobii.GameHub.Infrastructure.Input.Events;
using Tobii.GameHub.Infrastructure.Input.Notification;
using Tobii.GameHub.Next.Core.Model;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;
using Key = SharpDX.DirectInput.Key;

namespace Tobii.GameHub.Infrastructure.Input
{
    public class DirectInputKeyboard : DirectInputDevice, IKeyboard
    {
        private readonly Keyboard _keyboard;
        private readonly DirectInputManager _directInputManager;
        private readonly IWindowHandleNotifier _windowHandleNotifier;
        private KeyboardState _previousKeyboardState;

        /// <summary>
        /// Empty default handlers let the events be raised without a null check.
        /// </summary>
        public event EventHandler<KeyEventArgs> KeyDown = (_, __) => { };
        public event EventHandler<KeyEventArgs> KeyUp = (_, __) => { };
        
        public DirectInputKeyboard(
            DirectInput directInput,
            DirectInputManager directInputManager,
            IEventNotificationAggregator notifications,
            IWindowHandleNotifier windowHandleNotifier,
            ILogger logger) : base(directInput, notifications, logger)
        {
            _directInputManager = directInputManager;
            _windowHandleNotifier = windowHandleNotifier;

            _keyboard = new Keyboard(directInput);
            
            notifications.NewWindowHandleDetected.Add(NewWindowHandleDetectedAsync);
            notifications.WindowFocusDetected.Add(WindowFocusDetectedAsync);

            // With no window yet, acquisition waits for the first NewWindowHandleDetected
            // notification. Otherwise it runs on the thread pool, so the constructor does not wait
            // for the lock.
            if (_windowHandleNotifier.CurrentWindowHandle != IntPtr.Zero)
            {
                Task.Run(ReacquireDevice);
            }
        }

        /// <summary>
        /// Reflects the last stored snapshot, so it lags the hardware by up to one refresh; none before the
        /// keyboard was first read.
        /// </summary>
        public IEnumerable<KeyboardKey> PressedKeys => _previousKeyboardState?.PressedKeys.Select(k => (KeyboardKey)k) ?? Enumerable.Empty<KeyboardKey>();
        public bool IsPressed(KeyboardKey key) => PressedKeys.Contains(key);
        
        protected override void RefreshState()
        {
            var currentKeyboardState = new KeyboardState();
            
            lock (_directInputManager.DirectInputLock)
            {
                try
                {
                    _keyboard.GetCurrentState(ref currentKeyboardState);
                }
                catch (Exception e)
                {
                    Logger.Write(LogEntrySeverity.Error, e, "Could not get keyboard state.");
                    DisableRefresh();
                    return;
                }
            }

            // The first successful read is only stored, so keys already held at that point raise
            // no KeyDown.
            if (_previousKeyboardState.IsNull())
            {
                _previousKeyboardState = currentKeyboardState;
                return;
            }

            // Example: previous {A} and current {A, B} raises KeyDown for B; if the next read is
            // {B}, it raises KeyUp for A.
            var keysDown = currentKeyboardState.PressedKeys.Where(key => !_previousKeyboardState.IsPressed(key));

            foreach (var key in keysDown)
            {
                KeyDown(this, new KeyEventArgs(key));
            }

            var keysUp = _previousKeyboardState.PressedKeys.Where(key => !currentKeyboardState.IsPressed(key));

            foreach (var key in keysUp)
            {
                KeyUp(this, new KeyEventArgs(key));
            }

            // Replaced only after both event passes, because the two queries above read the old
            // snapshot lazily while being enumerated.
            _previousKeyboardState = currentKeyboardState;
        }
        
        protected override void DisposeManagedResources()
        {
            // Leaving the registries first means later focus or handle notifications no longer
            // reach ReacquireDevice for this device.
            Notifications.NewWindowHandleDetected.Remove(NewWindowHandleDetectedAsync);
            Notifications.WindowFocusDetected.Remove(WindowFocusDetectedAsync);

            base.DisposeManagedResources();

            lock (_directInputManager.DirectInputLock)
            {
                if (_keyboard.IsNotNull())
                {
                    _keyboard.Unacquire();
                    _keyboard.Dispose();
                }
            }
        }

        private Task WindowFocusDetectedAsync()
        {
            ReacquireDevice();
            return Task.FromResult(0);
        }

        private Task NewWindowHandleDetectedAsync()
        {
            ReacquireDevice();
            return Task.FromResult(0);
        }
        
        private void ReacquireDevice()
        {
            lock (_directInputManager.DirectInputLock)
            {
                _keyboard.Unacquire();
                // Non-exclusive background mode keeps reading keys while the window lacks focus,
                // without taking the keyboard away from other applications.
                _keyboard.SetCooperativeLevel(_windowHandleNotifier.CurrentWindowHandle, CooperativeLevel.NonExclusive | CooperativeLevel.Background);
                _keyboard.Acquire();

                EnableRefresh();
            }
        }
    }
}
