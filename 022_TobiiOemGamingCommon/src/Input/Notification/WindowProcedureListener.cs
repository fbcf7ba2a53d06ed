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
        private const int WmActivate = 0x0006;
        private const int WmDeviceChange = 0x0219;
        private const int DbtDeviceArrival = 0x8000;
        private const int DbtDeviceRemoveComplete = 0x8004;

        private HwndSource _hwndSource;

        public event EventHandler<WindowHandleEventArgs> NewWindowHandle = (a, b) => { };
        public event EventHandler GotFocus = (a, b) => { };
        public event EventHandler UsbDeviceAttached = (a, b) => { };
        public event EventHandler UsbDeviceDetached = (a, b) => { };

        public IntPtr CurrentWindowHandle { get; private set; }

        public void Initialize(IntPtr windowHandle)
        {
            Uninitialize();
            CurrentWindowHandle = windowHandle;
            _hwndSource = HwndSource.FromHwnd(windowHandle);
            _hwndSource?.AddHook(WindowProcedure);
            NewWindowHandle(this, new WindowHandleEventArgs(windowHandle));
        }

        public void Uninitialize()
        {
            _hwndSource?.RemoveHook(WindowProcedure);
            _hwndSource = null;
        }

        private IntPtr WindowProcedure(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmActivate && ((int)wParam & 0xFFFF) != 0)
            {
                GotFocus(this, EventArgs.Empty);
            }
            else if (msg == WmDeviceChange && (int)wParam == DbtDeviceArrival)
            {
                UsbDeviceAttached(this, EventArgs.Empty);
            }
            else if (msg == WmDeviceChange && (int)wParam == DbtDeviceRemoveComplete)
            {
                UsbDeviceDetached(this, EventArgs.Empty);
            }

            return IntPtr.Zero;
        }
    }
}
