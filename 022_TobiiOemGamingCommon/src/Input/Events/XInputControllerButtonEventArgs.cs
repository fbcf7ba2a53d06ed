/*
 * Sealed event data naming an XInputControllerButton, which handlers can also reassign through its
 * public setter.
 */
using System;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public sealed class XInputControllerButtonEventArgs : EventArgs
    {
        public XInputControllerButton Button { get; set; }

        public XInputControllerButtonEventArgs(XInputControllerButton button)
        {
            Button = button;
        }
    }
}
