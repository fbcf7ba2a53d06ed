/*
 * Turns a hotkey description into the integer key code that the Unity plugin settings store. It
 * returns -1 for null or for an activator it cannot map, and 0 for an unassigned hotkey. Any other
 * result comes from the keyboard, mouse or XInput converter, picked by the runtime type of the
 * hotkey's activator.
 */
using Tobii.GameHub.Domain.SupportedUnity;
using Tobii.GameHub.Next.Core.Model;
using UnityEngine;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public static class HotkeySettingsExtensions
    {
        public static int ToUnityKeyCode(this HotkeySettings value)
        {
            // A null hotkey gives -1, the same value as an activator that no branch can map.
            if (value == null)
            {
                return -1;
            }

            // This check runs before Activator is read, so an unassigned hotkey always gives 0,
            // which is Unity's KeyCode.None.
            if (value is UnassignedHotkeySettings)
            {
                return 0;
            }

            switch (value.Activator)
            {
                case var _ when value.Activator is HotkeyComponent.Keyboard keyboard:
                    {
                        keyboard.Deconstruct(out var key);
                        // The stored key is cast to a SharpDX DirectInput key before it is
                        // converted, so the two key numberings must agree.
                        return (int)UnityKeyCodeConverter.FromDirectInputKey((SharpDX.DirectInput.Key)key);
                    }
                case var _ when value.Activator is HotkeyComponent.Mouse mouse:
                    {
                        mouse.Deconstruct(out var button);
                        // Only buttons after None up to XButton2 go to the converter. Anything
                        // else yields -1 rather than the converter's KeyCode.None.
                        if (button > MouseButton.None && button <= MouseButton.XButton2)
                        {
                            return (int)MouseButtonToKeyCodeConverter.GetKeyCode(button);
                        }

                        return -1;
                    }
                case var _ when value.Activator is HotkeyComponent.XInputController controller:
                    {
                        controller.Deconstruct(out var button);
                        return (int)XInputButtonToUnityKeyCodeConverter.GetKeyCode(button);
                    }
                default:
                    return -1;
            }
        }
    }
}
