/*
 * Backs a dialog that captures one hotkey through an IHotkeyRelay. The constructor subscribes to
 * the relay's change notifications, points the relay at the target from the message, and seeds the
 * displayed settings and prompt. After that, every relay change is copied into HotkeySettings,
 * CanApply and HotkeyWarning. Apply and Cancel both close the dialog, and OnDeactivate stops
 * capturing, so the relay is not left listening once the dialog goes away.
 */
using System.ComponentModel;
using Caliburn.Micro;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.ViewModels
{
    public class HotkeyRelayViewModel : Screen
    {
        private readonly IHotkeyRelay _hotkeyRelay;
        private string _message;
        private string _hotkeyWarning;
        private HotkeySettings _hotkeySettings;
        private bool _canApply;

        public HotkeyRelayViewModel(IHotkeyRelay hotkeyRelay, HotkeySettingsMessage hotkeySettingsMessage)
        {
            _hotkeyRelay = hotkeyRelay;
            // Subscribing before SetHotkeyFor means any change the relay raises while starting
            // already reaches the handler.
            _hotkeyRelay.PropertyChanged += HotkeyRelayPropertyChanged;
            _hotkeyRelay.SetHotkeyFor(hotkeySettingsMessage.Target, hotkeySettingsMessage.RaisePreviewEvents);
            // Only the initial display value; the first relay change overwrites it with the
            // relay's own settings.
            HotkeySettings = hotkeySettingsMessage.HotkeyInfo;
            Message = hotkeySettingsMessage.Message;
        }

        public string Message
        {
            get => _message;
            set => Set(ref _message, value);
        }

        public bool HasHotkeyWarning => !string.IsNullOrEmpty(HotkeyWarning);

        /// <summary>
        /// HasHotkeyWarning is derived from this value, so both notifications are raised; without
        /// the second, the warning's visibility would stay stale.
        /// </summary>
        public string HotkeyWarning
        {
            get => _hotkeyWarning;
            set
            {
                _hotkeyWarning = value;
                NotifyOfPropertyChange(() => HotkeyWarning);
                NotifyOfPropertyChange(() => HasHotkeyWarning);
            }
        }

        public HotkeySettings HotkeySettings
        {
            get => _hotkeySettings;
            set => Set(ref _hotkeySettings, value);
        }

        public bool CanApply
        {
            get => _canApply;
            set => Set(ref _canApply, value);
        }

        public void Unassign()
        {
            _hotkeyRelay.Unassign();
        }

        public void Cancel()
        {
            _hotkeyRelay.StopCapturing();
            TryClose();
        }

        public void Apply()
        {
            _hotkeyRelay.Apply();
            TryClose();
        }

        /// <summary>
        /// The relay ignores left and right mouse buttons only while the pointer is over an action
        /// button; MouseLeave turns this off again.
        /// </summary>
        public void ActionButtonMouseEnter()
        {
            _hotkeyRelay.SetIgnoreLeftAndRightMouse(true);
        }

        public void ActionButtonMouseLeave()
        {
            _hotkeyRelay.SetIgnoreLeftAndRightMouse(false);
        }

        protected override void OnDeactivate(bool close)
        {
            _hotkeyRelay.StopCapturing();
            base.OnDeactivate(close);
        }

        private void HotkeyRelayPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            HotkeySettings = _hotkeyRelay.HotkeySettings;
            // Apply stays disabled while the relay reports a preview value. Any other value,
            // including null, enables it.
            CanApply = !(HotkeySettings is PreviewHotkeySettings);
            HotkeyWarning = _hotkeyRelay.HotkeyWarning;
        }
    }
}
