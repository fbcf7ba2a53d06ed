/*
 * Raises HotkeyTriggered when the configured XInput controller button goes down or up, as the
 * settings choose. Each button event runs through ordered gates and stops at the first that fails:
 * Enabled, hotkey suspension, the TriggerOnPress or TriggerOnRelease flag for that edge, a match
 * with the activator button, and the modifier validator. Handlers are attached in the constructor
 * and removed on disposal.
 */
using System;
using Tobii.Gaming.Common.Net;
using Tobii.GameHub.Infrastructure.Input.Events;
using static Tobii.GameHub.Next.Core.Model.HotkeyComponent;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class XInputControllerHotkey : DisposableBase, IHotkey
    {
        private readonly HotkeySettings _settings;
        /// <summary>
        /// The nested HotkeyComponent.XInputController type is spelled out in full so it is kept
        /// apart from the injected IXInputController device.
        /// </summary>
        private readonly HotkeyComponent.XInputController _activator;
        private readonly IXInputController _xInputController;
        private readonly IHotkeyModifierValidator _hotkeyModifierValidator;
        private readonly IHotkeySuspension _hotkeySuspension;

        public XInputControllerHotkey(HotkeySettings settings, IXInputController xInputController, IHotkeyModifierValidator hotkeyModifierValidator,
            IHotkeySuspension hotkeySuspension)
        {
            _settings = settings;
            // Throws InvalidCastException at construction unless the settings' activator is an
            // XInput controller component.
            _activator = (HotkeyComponent.XInputController)_settings.Activator;
            _xInputController = xInputController;
            _hotkeyModifierValidator = hotkeyModifierValidator;
            _hotkeySuspension = hotkeySuspension;

            _xInputController.ButtonDown += XInputControllerOnButtonDown;

            _xInputController.ButtonUp += XInputControllerOnButtonUp;

            // Starts enabled. Disabling later keeps the subscriptions and only makes the handlers
            // return early.
            Enabled = true;
        }
    
        public bool Enabled { get; set; }

        /// <summary>
        /// Starting with an empty handler gives the event a target even before anyone subscribes.
        /// </summary>
        public event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered = (c, e) => { };

        private void XInputControllerOnButtonUp(object sender, XInputControllerButtonEventArgs xInputControllerButtonEventArgs)
        {
            if(!Enabled)
            {
                return;
            }

            // Suspension is checked on every event, so hotkeys resume as soon as the shared
            // suspension state clears.
            if(_hotkeySuspension.AreHotkeysSuspended)
            {
                return;
            }

            if(!_settings.TriggerOnRelease)
            {
                return;
            }

            // Only the activator button passes; other buttons on the controller are ignored by
            // this hotkey.
            if (xInputControllerButtonEventArgs.Button != _activator.XInputControllerButton)
            {
                return;
            }

            if (!_hotkeyModifierValidator.ValidateModifiers(_settings))
            {
                return;
            }

            // The argument is true for a release. With both trigger flags set, one
            // press-and-release raises the event twice, first false and then true.
            HotkeyTriggered?.Invoke(this, new HotkeyTriggeredEventArgs(true));
        }

        private void XInputControllerOnButtonDown(object sender, XInputControllerButtonEventArgs xInputControllerButtonEventArgs)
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

            if (xInputControllerButtonEventArgs.Button != _activator.XInputControllerButton)
            {
                return;
            }

            // The validator receives the full settings, including their Modifiers, and only then
            // can the press fire.
            if (!_hotkeyModifierValidator.ValidateModifiers(_settings))
            {
                return;
            }

            HotkeyTriggered?.Invoke(this, new HotkeyTriggeredEventArgs(false));
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            // Unsubscribing keeps controller events from reaching this instance once it is
            // disposed.
            _xInputController.ButtonDown -= XInputControllerOnButtonDown;

            _xInputController.ButtonUp -= XInputControllerOnButtonUp;
        }
    }
}
