using System;
using System.Windows.Interop;
using Tobii.GameHub.Infrastructure.Input.Events;

namespace Tobii.GameHub.Infrastructure.Input.Notification
{
    /// <summary>
    /// Hooks the app window's procedure: activation raises GotFocus, device arrival and removal raise the USB events.
    /// </summary>
    public class WindowProcedureListener : IWindowHandleNotifier, IFocusNotifier, IUsbNotifier
    {
        private const int WmActivate = 0x0006;
        private const int WmDeviceChange = 0x0219;
        private const int DbtDeviceArrival = 0x8000;
        private const int DbtDeviceRemoveComplete = 0x8004;

        // No field of a WPF type, so the listener loads where WPF is absent until a window is handed to it.
        private Action _removeHook;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<WindowHandleEventArgs> NewWindowHandle = (a, b) => { };
        public event EventHandler GotFocus = (a, b) => { };
        public event EventHandler UsbDeviceAttached = (a, b) => { };
        public event EventHandler UsbDeviceDetached = (a, b) => { };

        public IntPtr CurrentWindowHandle { get; private set; }

        public void SetWindowHandle(IntPtr windowHandle)
        {
            // Unhooks the previous window first, so only one window procedure raises events.
            _removeHook?.Invoke();
            CurrentWindowHandle = windowHandle;
            // Null when the handle has no WPF HwndSource; then no hook is active, yet
            // NewWindowHandle still fires.
            _removeHook = AddHook(windowHandle);
            NewWindowHandle(this, new WindowHandleEventArgs(windowHandle));
        }

        private Action AddHook(IntPtr windowHandle)
        {
            var hwndSource = HwndSource.FromHwnd(windowHandle);
            if (hwndSource == null)
                return null;
            HwndSourceHook hook = WindowProcedure;
            hwndSource.AddHook(hook);
            // Removal reuses the same delegate instance, which RemoveHook needs to find the hook.
            return () => hwndSource.RemoveHook(hook);
        }

        private IntPtr WindowProcedure(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The low word of wParam is zero on deactivation; any nonzero value means the window
            // became active.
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

            // handled is never set, so every message still reaches the window's own procedure.
            return IntPtr.Zero;
        }
    }
}
