using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;

namespace Tobii.GameHub.Behaviors
{
    /// <summary>
    /// Keeps a maximized window from covering the taskbar by limiting its maximized bounds to the
    /// work area of the monitor it is on.
    /// </summary>
    public class ShowTaskbar : Behavior<Window>
    {
        #region Internal Types
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        public struct RECT
        {
            public static readonly RECT Empty = new RECT();

            public int left;
            public int top;
            public int right;
            public int bottom;

            public int Width => Math.Abs(right - left); // Abs needed for BIDI OS
            public int Height => bottom - top;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }


            public RECT(RECT rcSrc)
            {
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }
        }

        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };
        #endregion

        /// <summary>
        /// The window handle exists only once the window is loaded, so the hook is attached here
        /// rather than in OnAttached.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            //WmGetMinMaxInfo here is used because the window doesn't shrink its margins on Maximized state if the window is removing its caption.
            //Passing handle to HwndSource
            var handleSource = HwndSource.FromHwnd(new WindowInteropHelper(AssociatedObject).Handle);

            //attaching WindowProc
            handleSource.AddHook(WindowProc);
        }

        /// <summary>
        /// Sets no handled flag and returns zero, so the default window procedure still processes
        /// every message after the adjustment.
        /// </summary>
        private static IntPtr WindowProc(
            IntPtr hwnd,
            int msg,
            IntPtr wParam,
            IntPtr lParam,
            ref bool handled)
        {

            switch (msg)
            {
                // WM_GETMINMAXINFO, sent when the system asks for the window's maximized size and
                // position.
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }

            return IntPtr.Zero;
        }

        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            const int MONITOR_DEFAULTTONEAREST = 0x00000002;
            var monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {

                var monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                var rcWorkArea = monitorInfo.rcWork;
                var rcMonitorArea = monitorInfo.rcMonitor;
                // Position is relative to the monitor's own origin. Example: a taskbar 40 pixels
                // high at the top gives a work top of 40 against a monitor top of 0, so y is 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                // Example: a work area from 0 to 1920 wide and 0 to 1040 high gives a maximized
                // size of 1920 by 1040.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Writes the adjusted structure back into the caller's buffer. If no monitor was
            // found, the original values are written back unchanged.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        #region DLL Import

        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Retrieves the handle to the monitor that has the largest area of intersection with a specified window.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="flags">
        /// Determines the function's return value if the window does not intersect any display monitor:
        ///    MONITOR_DEFAULTTONEAREST, Returns a handle to the display monitor that is nearest to the window.
        ///    MONITOR_DEFAULTTONULL, Returns NULL.
        ///    MONITOR_DEFAULTTOPRIMARY, Returns a handle to the primary display monitor.
        /// </param>
        /// <returns> Handle to the display monitor</returns>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
        #endregion

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }
    }
}
