/*
 * Lets the user pick the hotkeys for enabling/disabling and for resetting the extended view, and
 * edits two related options, all kept in the feature's settings record. Picking a hotkey takes two
 * steps: a Bind method records which slot is being captured and publishes a HotkeySettingsMessage
 * on the UI thread with this object as target, then a later SetHotkey call stores the chosen
 * hotkey into that slot. Each change replaces the settings through UpdateSettings with a
 * with-expression copy and raises the matching property-change notification so bound views re-read
 * the getter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels.Features.ExtendedView
{
    public class ExtendedViewControlsSectionViewModel : Screen, IHotkeyTarget
    {
        private readonly ExtendedViewFeature _feature;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Remembers which hotkey slot the next SetHotkey call writes to; while it is None,
        /// SetHotkey stores nothing.
        /// </summary>
        private enum CapturableHotkey { None, EnableDisable, ResetView }
        private CapturableHotkey _hotkeyToCapture = CapturableHotkey.None;

        public HotkeySettings HotkeySettings { get; set; }
        /// <summary>
        /// A null stored hotkey is shown as a new UnassignedHotkeySettings, so the view never binds
        /// to null; SetHotkey does the reverse mapping.
        /// </summary>
        public HotkeySettings ResetViewHotkeySettings => _feature.Settings.ResetViewHotkey ?? new UnassignedHotkeySettings();
        public HotkeySettings EnableDisableHotkeySettings => _feature.Settings.EnableDisableHotkey ?? new UnassignedHotkeySettings();

        public EnableDisableHotkeyMode EnableDisableHotkeyMode
        {
            get => _feature.Settings.EnableDisableHotkeyMode;
            set
            {
                // Returning on an unchanged value skips both the settings update and a redundant
                // notification.
                if (value == _feature.Settings.EnableDisableHotkeyMode) return;

                _feature.UpdateSettings(s => s with { EnableDisableHotkeyMode = value });
                NotifyOfPropertyChange(nameof(EnableDisableHotkeyMode));
            }
        }

        public bool CenterViewOnDisable
        {
            get => _feature.Settings.ShouldResetViewOnDisable;
            set
            {
                if (value == _feature.Settings.ShouldResetViewOnDisable) return;

                _feature.UpdateSettings(s => s with { ShouldResetViewOnDisable = value });
                NotifyOfPropertyChange(nameof(CenterViewOnDisable));
            }
        }

        /// <summary>
        /// Every value of the enum, in declaration order, for the view to offer as choices.
        /// </summary>
        public IEnumerable<EnableDisableHotkeyMode> EnableDisableHotkeyModes { get; } = Enum.GetValues(typeof(EnableDisableHotkeyMode)).Cast<EnableDisableHotkeyMode>();

        public ExtendedViewControlsSectionViewModel(ExtendedViewFeature feature, IEventAggregator eventAggregator)
        {
            _feature = feature;
            _eventAggregator = eventAggregator;
        }

        public void BindEnableDisableHotkey()
        {
            // Must be set before publishing, because the captured hotkey comes back through
            // SetHotkey, which reads this field to choose the slot.
            _hotkeyToCapture = CapturableHotkey.EnableDisable;

            var settingsMessage = new HotkeySettingsMessage
            {
                Target = this,
                Message = Resources.ChooseHotkeyWithCombineKeys,
                HotkeyInfo = _feature.Settings.EnableDisableHotkey,
                RaisePreviewEvents = true
            };

            _eventAggregator.PublishOnUIThread(settingsMessage);
        }

        public void BindResetViewHotkey()
        {
            _hotkeyToCapture = CapturableHotkey.ResetView;

            var settingsMessage = new HotkeySettingsMessage
            {
                Target = this,
                Message = Resources.ChooseHotkeyWithCombineKeys,
                HotkeyInfo = _feature.Settings.ResetViewHotkey,
                RaisePreviewEvents = true
            };

            _eventAggregator.PublishOnUIThread(settingsMessage);
        }

        public void SetHotkey(HotkeySettings hotkeySettings)
        {
            switch (_hotkeyToCapture)
            {
                case CapturableHotkey.EnableDisable:
                    // An unassigned choice is stored as null, which clears the hotkey; the getter
                    // turns null back into an unassigned value for display.
                    _feature.UpdateSettings(s => s with { EnableDisableHotkey = hotkeySettings is UnassignedHotkeySettings ? null : hotkeySettings });
                    NotifyOfPropertyChange(nameof(EnableDisableHotkeySettings));
                    break;
                case CapturableHotkey.ResetView:
                    _feature.UpdateSettings(s => s with { ResetViewHotkey = hotkeySettings is UnassignedHotkeySettings ? null : hotkeySettings });
                    NotifyOfPropertyChange(nameof(ResetViewHotkeySettings));
                    break;
            }

            // Cleared after every call, so a second SetHotkey without a new Bind call changes
            // nothing.
            _hotkeyToCapture = CapturableHotkey.None;
        }

        /// <summary>
        /// Accepts any hotkey unchanged and reports an empty warning.
        /// </summary>
        public HotkeySettings Verify(HotkeySettings hotkeySettings, out string hotkeyWarning)
        {
            hotkeyWarning = string.Empty;
            return hotkeySettings;
        }
    }
}
