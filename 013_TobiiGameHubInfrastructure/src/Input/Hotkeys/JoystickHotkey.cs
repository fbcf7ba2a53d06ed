/*
 * Raises HotkeyTriggered when a configured joystick button is pressed or released, as the settings
 * choose. Every joystick event passes a chain of gates in order: the hotkey is enabled, hotkeys
 * are not suspended, the matching edge is switched on in the settings, the button equals the
 * activator, and the modifier validator accepts the settings. Subscription starts in the
 * constructor and ends on disposal.
 */
using System;
using Tobii.Gaming.Common.Net;
using Tobii.GameHub.Infrastructure.Input.Events;
using static Tobii.GameHub.Next.Core.Model.HotkeyComponent;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class JoystickHotkey : DisposableBase, IHotkey
    {
        private readonly HotkeySettings _settings;
        private readonly Joystick _activator;
        private readonly IJoystick _joystick;
        private readonly IHotkeyModifierValidator _hotkeyModifierValidator;
        private readonly IHotkeySuspension _hotkeySuspension;

        public JoystickHotkey(HotkeySettings settings, IJoystick joystick, IHotkeyModifierValidator hotkeyModifierValidator,
            IHotkeySuspension hotkeySuspension)
        {
            _settings = settings;
            // The cast throws InvalidCastException unless the settings' activator is a joystick
            // component, so these settings must carry a joystick activator.
            _activator = (Joystick)_settings.Activator;
            _joystick = joystick;
            _hotkeyModifierValidator = hotkeyModifierValidator;
            _hotkeySuspension = hotkeySuspension;

            _joystick.ButtonDown += JoystickOnButtonDown;

            _joystick.ButtonUp += JoystickOnButtonUp;

            // Starts enabled. Setting Enabled to false keeps the subscriptions, but both handlers
            // then return at once.
            Enabled = true;
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// Starting with an empty handler gives the event a target even before anyone subscribes.
        /// </summary>
        public event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered = (c, e) => { };

        private void JoystickOnButtonUp(object sender, JoystickButtonEventArgs joystickButtonEventArgs)
        {
            if(!Enabled)
            {
                return;
            }

            if(_hotkeySuspension.AreHotkeysSuspended)
            {
                return;
            }

            // Release handling is opt-in per settings; press and release are checked
            // independently.
            if (!_settings.TriggerOnRelease)
            {
                return;
            }

            if (joystickButtonEventArgs.JoystickButton != _activator.JoystickButton)
            {
                return;
            }

            // The modifier check comes last, after the cheap comparisons, and receives the whole
            // settings object.
            if (!_hotkeyModifierValidator.ValidateModifiers(_settings))
            {
                return;
            }

            // true marks a release. If both TriggerOnPress and TriggerOnRelease are set, one
            // press-and-release raises the event twice, first false and then true.
            HotkeyTriggered?.Invoke(this, new HotkeyTriggeredEventArgs(true));
        }

        private void JoystickOnButtonDown(object sender, JoystickButtonEventArgs joystickButtonEventArgs)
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

            if (joystickButtonEventArgs.JoystickButton != _activator.JoystickButton)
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

            // Detaching keeps joystick events from reaching this instance after disposal.
            _joystick.ButtonDown -= JoystickOnButtonDown;

            _joystick.ButtonUp -= JoystickOnButtonUp;
        }
    }
}
