using System;
using Tobii.GameHub.Infrastructure.Input.Events;

namespace Tobii.GameHub.Infrastructure.Input.Notification
{
    public interface IWindowHandleNotifier
    {
        event EventHandler<WindowHandleEventArgs> NewWindowHandle;

        IntPtr CurrentWindowHandle { get; }
    }

    public interface IFocusNotifier
    {
        event EventHandler GotFocus;
    }

    public interface IUsbNotifier
    {
        event EventHandler UsbDeviceAttached;
        event EventHandler UsbDeviceDetached;
    }

    /// <summary>
    /// The window, focus and USB notifications, each as a registry of callbacks the devices run in order.
    /// </summary>
    public interface IEventNotificationAggregator
    {
        DelegateRegistry NewWindowHandleDetected { get; }
        DelegateRegistry WindowFocusDetected { get; }
        DelegateRegistry UsbDeviceAttached { get; }
        DelegateRegistry UsbDeviceDetached { get; }
    }
}
