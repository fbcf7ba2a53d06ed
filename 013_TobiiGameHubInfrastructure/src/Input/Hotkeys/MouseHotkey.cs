/*
 * Raises HotkeyTriggered when the configured mouse button goes down or up, as the settings choose.
 * Each mouse event passes the same ordered gates: Enabled, no suspension, the matching edge flag
 * in the settings, the button equal to the activator, and then the modifier validator.
 * Subscription is made in the constructor and removed on disposal.
 */
using System;
using Tobii.Gaming.Common.Net;
using Tobii.GameHub.Infrastructure.Input.Events;
using static Tobii.GameHub.Next.Core.Model.HotkeyComponent;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class MouseHotkey : DisposableBase, IHotkey
    {
        private readonly HotkeySettings _settings;
        private readonly Mouse _activator;
        private readonly IMouse _mouse;
        private readonly IHotkeyModifierValidator _hotkeyModifierValidator;
        private readonly IHotkeySuspension _hotkeySuspension;

        public MouseHotkey(HotkeySettings settings, IMouse mouse, IHotkeyModifierValidator hotkeyModifierValidator,
            IHotkeySuspension hotkeySuspension)
        {
            _settings = settings;
            // Throws InvalidCastException at construction unless the settings' activator is a
            // mouse component.
            _activator = (Mouse)_settings.Activator;
            _mouse = mouse;
            _hotkeyModifierValidator = hotkeyModifierValidator;
            _hotkeySuspension = hotkeySuspension;

            _mouse.MouseDown += MouseOnMouseDown;

            _mouse.MouseUp += MouseOnMouseUp;

            // Begins enabled. A false Enabled keeps both subscriptions but makes each handler
            // return before any other check.
            Enabled = true;
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// Starting with an empty handler gives the event a target even before anyone subscribes.
        /// </summary>
        public event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered = (c, e) => { };

        private void MouseOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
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

            // No left or right button filtering is done here; any button equal to the activator
            // passes.
            if (mouseButtonEventArgs.Button != _activator.MouseButton)
            {
                return;
            }

            // The modifier check runs only after the button matched, once per matching event.
            if (!_hotkeyModifierValidator.ValidateModifiers(_settings))
            {
                return;
            }


            // true marks a release and false a press, so a subscriber can tell which edge fired
            // when both flags are set.
            HotkeyTriggered?.Invoke(this, new HotkeyTriggeredEventArgs(true));
        }

        private void MouseOnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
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

            if (mouseButtonEventArgs.Button != _activator.MouseButton)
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

            // Removing both handlers keeps mouse events from reaching this instance after
            // disposal.
            _mouse.MouseDown -= MouseOnMouseDown;

            _mouse.MouseUp -= MouseOnMouseUp;
        }
    }
}
