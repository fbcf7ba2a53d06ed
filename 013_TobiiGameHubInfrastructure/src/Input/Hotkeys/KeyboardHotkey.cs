/*
 * Raises HotkeyTriggered when the configured keyboard key goes down or up, as the settings choose.
 * Each key event must pass, in order: Enabled, no hotkey suspension, the matching TriggerOnPress
 * or TriggerOnRelease flag, a key equal to the activator, and the modifier validator. Handlers are
 * attached in the constructor and detached on disposal.
 */
using System;
using Tobii.Gaming.Common.Net;
using Tobii.GameHub.Infrastructure.Input.Events;
using static Tobii.GameHub.Next.Core.Model.HotkeyComponent;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class KeyboardHotkey : DisposableBase, IHotkey
    {
        private readonly HotkeySettings _settings;
        private readonly Keyboard _activator;
        private readonly IKeyboard _keyboard;
        private readonly IHotkeyModifierValidator _hotkeyModifierValidator;
        private readonly IHotkeySuspension _hotkeySuspension;
         
        public KeyboardHotkey(HotkeySettings settings, IKeyboard keyboard, IHotkeyModifierValidator hotkeyModifierValidator, 
            IHotkeySuspension hotkeySuspension)
        {
            _settings = settings;
            // Throws InvalidCastException at construction unless the settings' activator is a
            // keyboard component.
            _activator = (Keyboard)_settings.Activator;
            _keyboard = keyboard;
            _hotkeyModifierValidator = hotkeyModifierValidator;
            _hotkeySuspension = hotkeySuspension;

            _keyboard.KeyDown += KeyboardOnKeyDown;

            _keyboard.KeyUp += KeyboardOnKeyUp;

            // Starts enabled right after subscribing; turning Enabled off only silences the
            // handlers and does not unsubscribe them.
            Enabled = true;
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// Starting with an empty handler gives the event a target even before anyone subscribes.
        /// </summary>
        public event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered = (c, e) => { };

        private void KeyboardOnKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            if(!Enabled)
            {
                return;
            }

            if (_hotkeySuspension.AreHotkeysSuspended)
            {
                return;
            }

            if (!_settings.TriggerOnRelease)
            {
                return;
            }

            // Keys other than the activator return early, so every key event on the keyboard
            // reaches this check.
            if (keyEventArgs.Key != _activator.KeyboardKey)
            {
                return;
            }

            // The validator sees the whole settings object; the check is made once per matching
            // key event.
            if (!_hotkeyModifierValidator.ValidateModifiers(_settings))
            {
                return;
            }


            // The argument is true for a release and false for a press. With both trigger flags
            // set, a single keystroke raises the event twice.
            HotkeyTriggered?.Invoke(this, new HotkeyTriggeredEventArgs(true));
        }

        private void KeyboardOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (!Enabled)
            {
                return;
            }

            if (_hotkeySuspension.AreHotkeysSuspended)
            {
                return;
            }

            if (!_settings.TriggerOnPress)
            {
                return;
            }

            if (keyEventArgs.Key != _activator.KeyboardKey)
            {
                return;
            }

            if (!_hotkeyModifierValidator.ValidateModifiers(_settings))
            {
                return;
            }


            HotkeyTriggered?.Invoke(this, new HotkeyTriggeredEventArgs(false));
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
    
            // Unsubscribing stops the keyboard's events from reaching this instance once it is
            // disposed.
            _keyboard.KeyDown -= KeyboardOnKeyDown;

            _keyboard.KeyUp -= KeyboardOnKeyUp;
        }
    }
}
