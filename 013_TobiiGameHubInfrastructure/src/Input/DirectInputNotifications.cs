/*
 * Bridges the window-handle, focus and USB notifiers to four DelegateRegistry lists that devices
 * subscribe to. Each source event starts one thread-pool task that awaits the registered callbacks
 * one after another, in registration order. The event handler returns without waiting for that
 * task. Disposal detaches from the sources before clearing the lists, so no new round starts
 * against emptied registries.
 */
using System.Threading.Tasks;
using Tobii.GameHub.Infrastructure.Input.Notification;
using Tobii.Gaming.Common.Net;
using System;
using System.Collections.Generic;

namespace Tobii.GameHub.Infrastructure.Input
{
    public class DirectInputNotifications : DisposableBase, IEventNotificationAggregator
    {
        private readonly IWindowHandleNotifier _windowHandleNotifier;
        private readonly IFocusNotifier _focusNotifier;
        private readonly IUsbNotifier _usbNotifier;

        public DirectInputNotifications(
            IWindowHandleNotifier windowHandleNotifier,
            IFocusNotifier focusNotifier,
            IUsbNotifier usbNotifier
            )
        {
            _windowHandleNotifier = windowHandleNotifier;
            _focusNotifier = focusNotifier;
            _usbNotifier = usbNotifier;
            NewWindowHandleDetected = new DelegateRegistry();
            WindowFocusDetected = new DelegateRegistry();
            UsbDeviceAttached = new DelegateRegistry();
            UsbDeviceDetached = new DelegateRegistry();

            // These subscriptions tie the notifiers to this object until DisposeManagedResources
            // detaches the same handlers.
            _windowHandleNotifier.NewWindowHandle += NewWindowHandleEventHandler;
            _focusNotifier.GotFocus += WindowFocusEventHandler;
            _usbNotifier.UsbDeviceAttached += DeviceAttachedEventHandler;
            _usbNotifier.UsbDeviceDetached += DeviceDetachedEventHandler;
        }
        
        public DelegateRegistry NewWindowHandleDetected { get; }
        public DelegateRegistry WindowFocusDetected { get; }
        public DelegateRegistry UsbDeviceAttached { get; }
        public DelegateRegistry UsbDeviceDetached { get; }

        protected override void DisposeManagedResources()
        {
            _windowHandleNotifier.NewWindowHandle -= NewWindowHandleEventHandler;
            _focusNotifier.GotFocus -= WindowFocusEventHandler;
            _usbNotifier.UsbDeviceAttached -= DeviceAttachedEventHandler;
            _usbNotifier.UsbDeviceDetached -= DeviceDetachedEventHandler;

            NewWindowHandleDetected.Dispose();
            WindowFocusDetected.Dispose();
            UsbDeviceAttached.Dispose();
            UsbDeviceDetached.Dispose();
        }
        
        private void NewWindowHandleEventHandler(object sender, Events.WindowHandleEventArgs e)
        {
            // The returned task is discarded, so the notifier's event is not held up by slow
            // callbacks.
            RunInOrderAsync(NewWindowHandleDetected.All);
        }
        
        private void WindowFocusEventHandler(object sender, EventArgs eventArgs)
        {
            RunInOrderAsync(WindowFocusDetected.All);
        }

        private void DeviceAttachedEventHandler(object sender, EventArgs e)
        {
            RunInOrderAsync(UsbDeviceAttached.All);
        }
        
        private void DeviceDetachedEventHandler(object sender, EventArgs eventArgs)
        {
            RunInOrderAsync(UsbDeviceDetached.All);
        }

        private Task RunInOrderAsync(IEnumerable<Func<Task>> delegates)
        {
            // Each callback finishes before the next starts. One that throws ends the loop, the
            // remaining callbacks of that round don't run, and the exception stays in the
            // unobserved task.
            return Task.Run(async () => {
                // Enumerates the registry's live list, not a copy taken when the event fired.
                foreach (var function in delegates)
                {
                    await function();
                }
            });
        }
    }
}
