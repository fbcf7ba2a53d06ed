/*
 * Wraps a profile settings dialog and lets it host a hotkey-capture dialog as its single active
 * child. When the dialog asks for a hotkey, AssignHotkey marks a capture as pending, builds a
 * HotkeyRelayViewModel that targets this object, and activates it. The settings view is hidden
 * while a child is active and shown again when the child deactivates. As IHotkeyTarget it receives
 * results through Verify, which warns when another profile already uses the combination, and
 * SetHotkey, which writes back only while a capture started here is pending. Dispose forwards to
 * the dialog.
 */
using System;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Messages;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.ViewModels;
using Tobii.GameHub.Properties;

namespace Tobii.GameHub.ViewModels
{
    public class ProfileSettingsDialogAdapterViewModel : Conductor<IScreen>.Collection.OneActive, IHotkeyTarget, IDisposable
    {
        public delegate ProfileSettingsDialogAdapterViewModel Factory(Func<ProfileSettingsDialogViewModel> createProfileSettingsDialogViewModel);
        
        private readonly IHotkeyRelay _hotkeyRelay;
        private readonly Func<IHotkeyRelay, HotkeySettingsMessage, HotkeyRelayViewModel> _createHotkeyRelayViewModel;
        /// <summary>
        /// True from AssignHotkey until the next SetHotkey call; SetHotkey calls made while it is
        /// false change nothing.
        /// </summary>
        private bool _isCapturingHotkey;

        public ProfileSettingsDialogAdapterViewModel(IHotkeyRelay hotkeyRelay, Func<ProfileSettingsDialogViewModel> createProfileSettingsDialogViewModel, Func<IHotkeyRelay, HotkeySettingsMessage, HotkeyRelayViewModel> createHotkeyRelayViewModel)
        {
            _hotkeyRelay = hotkeyRelay;
            _createHotkeyRelayViewModel = createHotkeyRelayViewModel;

            ProfileSettingsDialog = createProfileSettingsDialogViewModel();
            // The lambda reads Hotkey when the event fires, so the capture starts from the
            // dialog's current hotkey.
            ProfileSettingsDialog.HotkeyAssignmentRequested += () => AssignHotkey(this, ProfileSettingsDialog.Hotkey);
        }

        public ProfileSettingsDialogViewModel ProfileSettingsDialog { get; }

        public Visibility ProfileSettingsVisibility => ActiveItem == null ? Visibility.Visible : Visibility.Hidden;

        public HotkeySettings HotkeySettings => ProfileSettingsDialog.Hotkey;

        public void SetHotkey(HotkeySettings hotkeySettings)
        {
            // An unassigned result is stored as null; any other result is stored as given. The
            // flag is cleared either way, so further calls are ignored until the next
            // AssignHotkey.
            if (_isCapturingHotkey)
                ProfileSettingsDialog.Hotkey = hotkeySettings is UnassignedHotkeySettings ? null : hotkeySettings;

            _isCapturingHotkey = false;
        }

        public HotkeySettings Verify(HotkeySettings hotkeySettings, out string hotkeyWarning)
        {
            hotkeyWarning = string.Empty;
            // Profiles with no hotkey are skipped through the null-conditional and "== true". For
            // example, if a profile named "Racing" already has the same combination, the warning
            // is HotkeyOverrideWarning formatted with "Racing", yet the hotkey is still returned
            // unchanged, so the warning does not block assignment.
            var existingGameSettingsProfile = ProfileSettingsDialog.AllOtherProfiles.FirstOrDefault(p => p.Hotkey?.IsSameHotkeyCombination(hotkeySettings) == true);
            if (existingGameSettingsProfile != null)
                hotkeyWarning = MakeExistingProfileHotkeyWarning(existingGameSettingsProfile.Name);

            return hotkeySettings;
        }

        public void AssignHotkey(IHotkeyTarget target, HotkeySettings existingHotkey)
        {
            _isCapturingHotkey = true;
            var hotkeySettingsMessage = new HotkeySettingsMessage
            {
                Target = target,
                Message = Resources.ChooseHotkeyWithCombineKeys,
                HotkeyInfo = existingHotkey,
                RaisePreviewEvents = true
            };

            var hotkeyRelayViewModel = _createHotkeyRelayViewModel(_hotkeyRelay, hotkeySettingsMessage);
            // However the capture dialog ends (Apply, Cancel or deactivation), clearing ActiveItem
            // and re-raising visibility brings the settings view back.
            hotkeyRelayViewModel.Deactivated += (s, a) =>
            {
                ActiveItem = null;
                NotifyOfPropertyChange(() => ProfileSettingsVisibility);
            };

            ActivateItem(hotkeyRelayViewModel);
            // Raised after activation, so ActiveItem is already set and the view reads Hidden.
            NotifyOfPropertyChange(() => ProfileSettingsVisibility);
        }

        public string MakeExistingProfileHotkeyWarning(string profileName)
        {
            return string.Format(Resources.HotkeyOverrideWarning, profileName);
        }

        public void Dispose()
        {
            ProfileSettingsDialog.Dispose();
        }
    }
}
