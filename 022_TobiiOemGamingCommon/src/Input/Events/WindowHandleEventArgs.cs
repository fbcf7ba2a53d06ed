/*
 * Event data carrying a new native window handle as an IntPtr, fixed at construction.
 */
using System;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public class WindowHandleEventArgs : EventArgs
    {
        public IntPtr NewWindowHandle { get; private set; }

        public WindowHandleEventArgs(IntPtr newWindowHandle)
        {
            NewWindowHandle = newWindowHandle;
        }
    }
}
