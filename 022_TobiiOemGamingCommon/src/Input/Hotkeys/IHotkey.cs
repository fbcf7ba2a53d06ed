using System;
using Tobii.Oem.Gaming.Common.Input.Events;

namespace Tobii.Oem.Gaming.Common.Input.Hotkeys
{
    public interface IHotkey
    {
        bool Enabled { get; set; }

        event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered;
    }

    public interface IHotkeyModifierValidator
    {
        bool ValidateModifiersForKeyboard(KeyboardHotkeySettings settings);

        bool ValidateModifiersForMouse(MouseHotkeySettings settings);

        bool ValidateModifiers(HotkeySettings settings);
    }

    /// <summary>
    /// Modifiers are valid when every one of them is held right now.
    /// </summary>
    public class HotkeyModifierValidator : IHotkeyModifierValidator
    {
        private readonly IKeyboard _keyboard;
        private readonly IMouse _mouse;
        private readonly IXInputController _xInputController;
        private readonly IJoystick _joystick;

        public HotkeyModifierValidator(IKeyboard keyboard, IMouse mouse, IXInputController xInputController, IJoystick joystick)
        {
            _keyboard = keyboard;
            _mouse = mouse;
            _xInputController = xInputController;
            _joystick = joystick;
        }

        /// <summary>
        /// Same check as ValidateModifiers; the parameter type only narrows what callers may pass.
        /// </summary>
        public bool ValidateModifiersForKeyboard(KeyboardHotkeySettings settings)
        {
            return ValidateModifiers(settings);
        }

        public bool ValidateModifiersForMouse(MouseHotkeySettings settings)
        {
            return ValidateModifiers(settings);
        }

        /// <summary>
        /// Empty lists pass, so a hotkey without modifiers always validates. Extra held inputs are
        /// not checked: Ctrl, Shift and F held together still satisfy a Ctrl modifier.
        /// </summary>
        public bool ValidateModifiers(HotkeySettings settings)
        {
            return settings.ModifierKeys.TrueForAll(k => _keyboard.PressedKeys.Contains(k)) &&
                   settings.ModifierMouseButtons.TrueForAll(b => _mouse.PressedButtons.Contains(b)) &&
                   settings.ModifierXInputControllerButtons.TrueForAll(b => _xInputController.PressedButtons.Contains(b)) &&
                   settings.ModifierJoystickButtons.TrueForAll(b => _joystick.AllPressedButtonsOnAllJoysticks.Contains(b));
        }
    }

    /// <summary>
    /// The hotkey of unassigned settings: it never fires.
    /// </summary>
    public class UnassignedHotkey : IHotkey
    {
        public UnassignedHotkey(UnassignedHotkeySettings settings)
        {
        }

        /// <summary>
        /// Setting this changes nothing here; HotkeyTriggered is never raised.
        /// </summary>
        public bool Enabled { get; set; }

        public event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered = (sender, e) => { };
    }
}
