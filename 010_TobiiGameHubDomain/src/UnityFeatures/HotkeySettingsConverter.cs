/*
 * Maps a Unity key code number to hotkey settings by range: 330 and above becomes an XInput
 * controller button, 323 to 329 a mouse button, 1 to 322 a keyboard key converted to a DirectInput
 * code, and 0 or below gives null; for example, 325 takes the mouse path.
 */
using Newtonsoft.Json;
using UnityEngine;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Domain.SupportedUnity;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class HotkeySettingsConverter
    {
        public HotkeySettings FromUntiyKeyCode(int value)
        {
            if (value >= 330)
            {
                // Xinput
                return HotkeySettings.CreateWithXInputControllerActivator(
                    XInputButtonToUnityKeyCodeConverter.GetButton((KeyCode)value));
            }

            if (value >= 323)
            {
                return HotkeySettings.CreateWithMouseActivator(MouseButtonToKeyCodeConverter.GetButton((KeyCode)value));
            }

            if (value > 0)
            {
                return HotkeySettings.CreateWithKeyboardActivator((KeyboardKey)UnityKeyCodeConverter.ToDirectInputKey((KeyCode)value));
            }

            return null;
        }
    }
}
