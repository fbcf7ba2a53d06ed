/*
 * Connects a hotkey spawner to one hotkey target while the user records a new hotkey. SetHotkeyFor
 * stores the target and its current settings, sets up the spawner and starts capturing. Every
 * hotkey the spawner raises is passed through the target's Verify, which returns the settings and
 * warning to show; both raise PropertyChanged for bound views. Apply stops capturing and writes
 * the pending settings back to the target, and Unassign replaces them with unassigned settings.
 * SetHotkeyFor has to run before the spawner raises a hotkey, because the handler calls Verify on
 * the stored target.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Infrastructure.Input.Hotkeys
{
    public class HotkeyRelay : IHotkeyRelay, INotifyPropertyChanged
    {
        private readonly IHotkeySpawner _hotkeySpawner;
        private IHotkeyTarget _hotkeyTarget;
        private HotkeySettings _hotkeySettings;
        private string _hotkeyWarning;

        public event PropertyChangedEventHandler PropertyChanged;

        public HotkeyRelay(IHotkeySpawner hotkeySpawner)
        {
            _hotkeySpawner = hotkeySpawner;
            _hotkeySpawner.NewHotkeySpawned += HotkeySpawnerNewHotkeySpawned;
        }

        public HotkeySettings HotkeySettings
        {
            get => _hotkeySettings;
            private set
            {
                _hotkeySettings = value;
                OnPropertyChanged();
            }
        }

        public string HotkeyWarning
        {
            get => _hotkeyWarning;
            private set
            {
                _hotkeyWarning = value;
                OnPropertyChanged();
            }
        }

        private void HotkeySpawnerNewHotkeySpawned(object sender, HotkeySpawnedEventArgs hotkeySpawnedEventArgs)
        {
            // Verify decides what is kept: its returned settings replace the pending ones, and its
            // warning is stored even when it is null, which clears any earlier warning.
            HotkeySettings = _hotkeyTarget.Verify(hotkeySpawnedEventArgs.NewHotkey, out var hotkeyWarning);
            HotkeyWarning = hotkeyWarning;
        }

        public void SetHotkeyFor(IHotkeyTarget hotkeyTarget, bool raisePreviewEvents)
        {
            // The backing field is assigned directly, so loading the target's existing settings
            // raises no PropertyChanged event.
            _hotkeySettings = hotkeyTarget.HotkeySettings;
            _hotkeyTarget = hotkeyTarget;
            _hotkeySpawner.RaisePreviewEvents = raisePreviewEvents;
            // Mouse filtering is reset for every new target; a caller that wants left and right
            // clicks ignored must call SetIgnoreLeftAndRightMouse after this.
            _hotkeySpawner.IgnoreLeftAndRightMouse = false;
            _hotkeySpawner.StartCapturing();
        }

        public void Apply()
        {
            _hotkeySpawner.StopCapturing();
            // With no target set, Apply only stops capturing and writes nothing.
            _hotkeyTarget?.SetHotkey(_hotkeySettings);
        }

        public void StartCapturing()
        {
            _hotkeySpawner.StartCapturing();
        }

        public void StopCapturing()
        {
            _hotkeySpawner.StopCapturing();
        }

        public void Unassign()
        {
            HotkeySettings = new UnassignedHotkeySettings();
        }

        public void SetIgnoreLeftAndRightMouse(bool ignoreLeftAndRightMouse)
        {
            _hotkeySpawner.IgnoreLeftAndRightMouse = ignoreLeftAndRightMouse;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
