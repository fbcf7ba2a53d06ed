using System;
using System.Windows.Interop;
using Tobii.Oem.Gaming.Common.Input.Events;

namespace Tobii.Oem.Gaming.Common.Input.Notification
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
    /// Listens to the main window's messages: tells the input devices about the window handle,
    /// the window getting focus and USB devices coming and going.
    /// </summary>
    public class WindowProcedureListener : IWindowHandleNotifier, IFocusNotifier, IUsbNotifier
    {
        /// <summary>
        /// These are the Win32 codes for WM_ACTIVATE, WM_DEVICECHANGE, DBT_DEVICEARRIVAL and
        /// DBT_DEVICEREMOVECOMPLETE.
        /// </summary>
        private const int WmActivate = 0x0006;
        private const int WmDeviceChange = 0x0219;
        private const int DbtDeviceArrival = 0x8000;
        private const int DbtDeviceRemoveComplete = 0x8004;

        /// <summary>
        /// The window's HwndSource, held as object so that this class loads where WPF is absent.
        /// </summary>
        private object _hwndSource;

        public event EventHandler<WindowHandleEventArgs> NewWindowHandle = (a, b) => { };
        public event EventHandler GotFocus = (a, b) => { };
        public event EventHandler UsbDeviceAttached = (a, b) => { };
        public event EventHandler UsbDeviceDetached = (a, b) => { };

        public IntPtr CurrentWindowHandle { get; private set; }

        public void Initialize(IntPtr windowHandle)
        {
            // Drops the hook on any previous window, so re-initializing never leaves two hooks.
            Uninitialize();
            CurrentWindowHandle = windowHandle;
            // Null when the handle has no HwndSource. No messages then arrive, but NewWindowHandle
            // is still raised.
            _hwndSource = WindowHook.Add(windowHandle, WindowProcedure);
            NewWindowHandle(this, new WindowHandleEventArgs(windowHandle));
        }

        public void Uninitialize()
        {
            if (_hwndSource != null)
            {
                WindowHook.Remove(_hwndSource, WindowProcedure);
            }

            _hwndSource = null;
        }

        private IntPtr WindowProcedure(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A low word of zero means deactivation. For example, wParam 0x00010002 has low word
            // 2, a click activation, and counts as focus.
            if (msg == WmActivate && ((int)wParam & 0xFFFF) != 0)
            {
                GotFocus(this, EventArgs.Empty);
            }
            else if (msg == WmDeviceChange && (int)wParam == DbtDeviceArrival)
            {
                // Any device arrival the window is told of counts, whatever the device kind.
                UsbDeviceAttached(this, EventArgs.Empty);
            }
            else if (msg == WmDeviceChange && (int)wParam == DbtDeviceRemoveComplete)
            {
                UsbDeviceDetached(this, EventArgs.Empty);
            }

            // handled stays false and zero is returned, so WPF and other hooks still process every
            // message.
            return IntPtr.Zero;
        }

        private static class WindowHook
        {
            public static object Add(IntPtr windowHandle, HwndSourceHook hook)
            {
                var hwndSource = HwndSource.FromHwnd(windowHandle);
                hwndSource?.AddHook(hook);
                return hwndSource;
            }

            public static void Remove(object hwndSource, HwndSourceHook hook)
            {
                ((HwndSource)hwndSource).RemoveHook(hook);
            }
        }
    }
}
