using System;
using Tobii.Oem.Gaming.Common.Input.Events;

namespace Tobii.Oem.Gaming.Common.Input.Hotkeys
{
    /// <summary>
    /// Fires when the joystick button is pressed or released (as the settings say) while the
    /// modifiers are held.
    /// </summary>
    public class JoystickHotkey : DisposableBase, IHotkey
    {
        private readonly JoystickHotkeySettings _settings;
        private readonly IJoystick _joystick;
        private readonly IHotkeyModifierValidator _hotkeyModifierValidator;

        public bool Enabled { get; set; }

        public event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered = (sender, e) => { };

        public JoystickHotkey(JoystickHotkeySettings settings, IJoystick joystick, IHotkeyModifierValidator hotkeyModifierValidator)
        {
            _settings = settings;
            _joystick = joystick;
            _hotkeyModifierValidator = hotkeyModifierValidator;
            // Subscribed and enabled from construction. Only Dispose unsubscribes, so an
            // undisposed hotkey keeps reacting to the joystick.
            _joystick.ButtonDown += JoystickOnButtonDown;
            _joystick.ButtonUp += JoystickOnButtonUp;
            Enabled = true;
        }

        private void JoystickOnButtonDown(object sender, JoystickButtonEventArgs e)
        {
            Trigger(e.JoystickButton, _settings.TriggerOnPress, false);
        }

        private void JoystickOnButtonUp(object sender, JoystickButtonEventArgs e)
        {
            Trigger(e.JoystickButton, _settings.TriggerOnRelease, true);
        }

        private void Trigger(DirectInputJoystickButton button, bool triggerOnThis, bool onRelease)
        {
            // Modifiers are checked at the moment of the press or release, so on release they must
            // still be held.
            if (!Enabled || !triggerOnThis || button != _settings.ActivatorButton || !_hotkeyModifierValidator.ValidateModifiers(_settings))
            {
                return;
            }

            // Tells handlers whether the press or the release fired it.
            HotkeyTriggered(this, new HotkeyTriggeredEventArgs(onRelease));
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            _joystick.ButtonDown -= JoystickOnButtonDown;
            _joystick.ButtonUp -= JoystickOnButtonUp;
        }
    }
}
