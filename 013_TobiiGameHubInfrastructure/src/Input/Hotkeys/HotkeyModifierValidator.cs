/*
 * Checks whether a hotkey's modifiers are valid for the input held down at the moment of the call.
 * The answer comes from the settings object itself, which is handed snapshots of the pressed keys,
 * mouse buttons, XInput buttons and joystick buttons.
 */
using System.Collections.Immutable;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class HotkeyModifierValidator : IHotkeyModifierValidator
    {
        private readonly IKeyboard _keyboard;
        private readonly IMouse _mouse;
        private readonly IXInputController _xInputController;
        private readonly IJoystick _joystick;
        
        public HotkeyModifierValidator(IKeyboard keyboard,
                                       IMouse mouse,
                                       IXInputController xInputController,
                                       IJoystick joystick)
        {
            _keyboard = keyboard;
            _mouse = mouse;
            _xInputController = xInputController;
            _joystick = joystick;
        }
        
        /// <summary>
        /// Each device list is copied into an immutable array first, so AreModifiersValid sees one
        /// fixed snapshot per device even if the live lists change while it runs. Joystick buttons
        /// are gathered across all joysticks, not only one.
        /// </summary>
        public bool ValidateModifiers(Next.Core.Model.HotkeySettings settings)
        {
            return settings.AreModifiersValid(_keyboard.PressedKeys.ToImmutableArray(),
                                              _mouse.PressedButtons.ToImmutableArray(),
                                              _xInputController.PressedButtons.ToImmutableArray(),
                                              _joystick.AllPressedButtonsOnAllJoysticks.ToImmutableArray());
        }
    }
}
