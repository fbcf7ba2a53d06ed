/*
 * Carries the one joystick button that went down or up to handlers of joystick button events.
 */
using System;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Infrastructure.Input.Events
{
    public class JoystickButtonEventArgs : EventArgs
    {
        public JoystickButtonEventArgs(JoystickButton joystickButton)
        {
            JoystickButton = joystickButton;
        }

        public JoystickButton JoystickButton { get; }
    }
}
