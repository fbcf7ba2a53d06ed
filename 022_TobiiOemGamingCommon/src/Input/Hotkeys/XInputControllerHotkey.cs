using System;
using Tobii.Oem.Gaming.Common.Input.Events;

namespace Tobii.Oem.Gaming.Common.Input.Hotkeys
{
    /// <summary>
    /// Fires when the XInput controller button is pressed or released (as the settings say) while
    /// the modifiers are held.
    /// </summary>
    public class XInputControllerHotkey : DisposableBase, IHotkey
    {
        private readonly XInputControllerHotkeySettings _settings;
        private readonly IXInputController _xInputController;
        private readonly IHotkeyModifierValidator _hotkeyModifierValidator;

        public bool Enabled { get; set; }

        public event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered = (sender, e) => { };

        public XInputControllerHotkey(XInputControllerHotkeySettings settings, IXInputController xInputController, IHotkeyModifierValidator hotkeyModifierValidator)
        {
            _settings = settings;
            _xInputController = xInputController;
            _hotkeyModifierValidator = hotkeyModifierValidator;
            // Listens from construction and starts enabled. Until Dispose unsubscribes, the
            // controller holds this hotkey and it keeps reacting.
            _xInputController.ButtonDown += XInputControllerOnButtonDown;
            _xInputController.ButtonUp += XInputControllerOnButtonUp;
            Enabled = true;
        }

        private void XInputControllerOnButtonDown(object sender, XInputControllerButtonEventArgs e)
        {
            Trigger(e.Button, _settings.TriggerOnPress, false);
        }

        private void XInputControllerOnButtonUp(object sender, XInputControllerButtonEventArgs e)
        {
            Trigger(e.Button, _settings.TriggerOnRelease, true);
        }

        private void Trigger(XInputControllerButton button, bool triggerOnThis, bool onRelease)
        {
            // The cheap checks run before the modifier check, which reads device state. On release
            // the modifiers must still be held.
            if (!Enabled || !triggerOnThis || button != _settings.ActivatorButton || !_hotkeyModifierValidator.ValidateModifiers(_settings))
            {
                return;
            }

            // onRelease tells handlers which edge fired the hotkey.
            HotkeyTriggered(this, new HotkeyTriggeredEventArgs(onRelease));
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            _xInputController.ButtonDown -= XInputControllerOnButtonDown;
            _xInputController.ButtonUp -= XInputControllerOnButtonUp;
        }
    }
}
