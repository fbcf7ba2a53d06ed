/*
 * Event data holding the DirectInputJoystickButton involved, set in the constructor and read-only
 * afterwards.
 */
using System;

namespace Tobii.Oem.Gaming.Common.Input.Events
{
    public class JoystickButtonEventArgs : EventArgs
    {
        public DirectInputJoystickButton JoystickButton { get; private set; }

        public JoystickButtonEventArgs(DirectInputJoystickButton joystickButton)
        {
            JoystickButton = joystickButton;
        }
    }
}
