/*
 * Builds readable text for a hotkey: each modifier followed by " + ", then the activating key or
 * button. Modifiers are grouped by device type in a fixed order: keyboard, mouse, Xbox controller,
 * then joystick. The order inside the Modifiers collection does not decide the display order. The
 * binding is one-way only.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Tobii.GameHub.Next.Core.Model;
using static Tobii.GameHub.Next.Core.Model.HotkeyComponent;

namespace Tobii.GameHub.ValueConverters
{
    public class HotkeySettingsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, a non-HotkeySettings value or an unassigned hotkey all show the converter
            // parameter if one is given, otherwise the NoHotkeyAssigned resource.
            if (!(value is HotkeySettings hks) ||
                (hks is UnassignedHotkeySettings || hks == null))
            {
                return parameter ?? Properties.Resources.NoHotkeyAssigned;
            }

            // For example, a mouse modifier M, a keyboard modifier K and keyboard activator A give
            // "K + Mouse M + A", because all keyboard modifiers come first.
            var modifiersString = hks.Modifiers.OfType<Keyboard>()
                .Aggregate(string.Empty, (acc, m) => $"{acc}{m.KeyboardKey} + ");
            modifiersString = hks.Modifiers.OfType<Mouse>()
                .Aggregate(modifiersString, (acc, m) => $"{acc}Mouse {m.MouseButton} + ");
            modifiersString = hks.Modifiers.OfType<XInputController>()
                .Aggregate(modifiersString, (acc, m) => $"{acc}Xbox {m.XInputControllerButton} + ");
            // Joystick buttons are shown 1-based, so Button 0 displays as "button #1".
            modifiersString = hks.Modifiers.OfType<Joystick>()
                .Aggregate(modifiersString, (acc, m) => $"{acc}{m.JoystickButton.JoystickName}, button #{m.JoystickButton.Button + 1} + ");

            // An activator of any other type adds nothing, so the text then ends with the trailing
            // " + " of the last modifier.
            var nonModifierString = hks.Activator switch
            {
                Keyboard { KeyboardKey: var key } => $"{key}",
                Mouse { MouseButton: var button } => $"Mouse {button}",
                XInputController { XInputControllerButton: var button } => $"Xbox {button}",
                Joystick { JoystickButton: var button } => $"{button.JoystickName}, button #{button.Button + 1}",
                _ => string.Empty
            };

            return modifiersString + nonModifierString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
