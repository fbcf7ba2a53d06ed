/*
 * Provides a base for DirectInput-backed devices that polls state only while a subclass has
 * switched polling on, and forwards window-handle, focus and USB attach/detach notifications to
 * overridable hooks. The constructor subscribes to all four notifier events, and
 * DisposeManagedResources removes those subscriptions again. Refresh is the public poll entry: it
 * calls the subclass's RefreshState only while the flag set by EnableRefresh and cleared by
 * DisableRefresh is true. ThreadLock is a per-instance lock object that subclasses can share.
 */
using System;
using SharpDX.DirectInput;
using Tobii.Common.Mathematics;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Input.Events;
using Tobii.Oem.Gaming.Common.Input.Notification;

namespace Tobii.Oem.Gaming.Common.Input {
    public interface IDirectInputDevice : IDisposableWrapper {
        void Refresh();
    }

    public abstract class DirectInputDevice : DisposableBase, IDirectInputDevice, IDisposableWrapper {
        /// <summary>
        /// Starts false, so a newly built device does nothing on Refresh until a subclass calls
        /// EnableRefresh.
        /// </summary>
        private bool _isReadyForRefresh;

        /// <summary>
        /// Created once in the constructor; nothing in this base class locks on it.
        /// </summary>
        protected object ThreadLock { get; private set; }

        protected DirectInput DirectInput { get; private set; }
        protected IUsbNotifier UsbNotifier { get; private set; }
        protected IWindowHandleNotifier WindowHandleNotifier { get; private set; }
        protected IFocusNotifier FocusNotifier { get; private set; }

        /// <summary>
        /// Every notifier must be non-null, because the constructor subscribes to its events
        /// straight away.
        /// </summary>
        protected DirectInputDevice(DirectInput directInput, IWindowHandleNotifier windowHandleNotifier, IFocusNotifier focusNotifier, IUsbNotifier usbNotifier) {
            ThreadLock = new object();
            DirectInput = directInput;
            WindowHandleNotifier = windowHandleNotifier;
            FocusNotifier = focusNotifier;
            UsbNotifier = usbNotifier;

            WindowHandleNotifier.NewWindowHandle += WindowHandleNotifierNewWindowHandleEventHandler;
            FocusNotifier.GotFocus += FocusNotifierGotFocusEventHandler;
            UsbNotifier.UsbDeviceAttached += UsbNotifierDeviceAttachedEventHandler;
            UsbNotifier.UsbDeviceDetached += UsbNotifierDeviceDetachedEventHandler;
        }

        /// <summary>
        /// Does nothing while refresh is disabled, so a poller can call it on every device without
        /// checking readiness.
        /// </summary>
        public void Refresh() {
            if (_isReadyForRefresh) {
                RefreshState();
            }
        }

        protected void EnableRefresh() {
            _isReadyForRefresh = true;
        }

        protected void DisableRefresh() {
            _isReadyForRefresh = false;
        }

        protected abstract void RefreshState();

        private void WindowHandleNotifierNewWindowHandleEventHandler(object sender, WindowHandleEventArgs e) {
            NewWindowHandleDetected();
        }

        private void FocusNotifierGotFocusEventHandler(object sender, EventArgs eventArgs) {
            WindowFocusDetected();
        }

        private void UsbNotifierDeviceAttachedEventHandler(object sender, EventArgs e) {
            UsbDeviceAttachedDetected();
        }

        private void UsbNotifierDeviceDetachedEventHandler(object sender, EventArgs e) {
            UsbDeviceDetachedDetected();
        }

        /// <summary>
        /// The hooks are empty by default; subclasses override only the notifications they care
        /// about.
        /// </summary>
        protected virtual void NewWindowHandleDetected() {}

        protected virtual void WindowFocusDetected() {}

        protected virtual void UsbDeviceAttachedDetected() {}

        protected virtual void UsbDeviceDetachedDetected() {}

        /// <summary>
        /// Removing the handlers stops the notifiers from keeping a reference to this device and
        /// from calling it after disposal.
        /// </summary>
        protected override void DisposeManagedResources() {
            base.DisposeManagedResources();

            if (WindowHandleNotifier.IsNotNull()) {
                WindowHandleNotifier.NewWindowHandle -= WindowHandleNotifierNewWindowHandleEventHandler;
            }

            if (FocusNotifier.IsNotNull()) {
                FocusNotifier.GotFocus -= FocusNotifierGotFocusEventHandler;
            }

            if (UsbNotifier.IsNotNull()) {
                UsbNotifier.UsbDeviceAttached -= UsbNotifierDeviceAttachedEventHandler;
                UsbNotifier.UsbDeviceDetached -= UsbNotifierDeviceDetachedEventHandler;
            }
        }
    }
}
