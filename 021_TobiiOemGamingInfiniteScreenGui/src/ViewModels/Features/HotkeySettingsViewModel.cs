/*
 * Lets the user bind or clear one hotkey. Binding marks the view model as capturing, pauses all UI
 * and starts the spawner from a pool thread; when the spawner reports a new hotkey while capturing
 * is on, the UI resumes, capture stops, modifiers are stripped and the result goes to the
 * callback. Unassigning skips capture and hands an unassigned setting to the callback directly.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features
{
    using System;
    using System.Threading;

    using Caliburn.Micro;

    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Input.Hotkeys;
    using Tobii.Oem.Gaming.GameHub.Domain.Features;

    public class HotkeySettingsViewModel : PropertyChangedBase
    {
        private HotkeySettings _model;

        private readonly IHotkeySpawner _hotkeySpawner;

        private readonly IUIPauser _uiPauser;

        /// <summary>
        /// Receives each new setting, captured or unassigned, right after _model has been replaced.
        /// </summary>
        private readonly Action<HotkeySettings> _callback;

        private bool _capturing = false;

        public string Info => _model.ToString();

        public string Description { get; set; }

        public bool Capturing
        {
            get
            {
                return _capturing;
            }
            set
            {
                _capturing = value;
                this.NotifyOfPropertyChange("Capturing");
            }
        }

        public HotkeySettingsViewModel(
            HotkeySettings model,
            IHotkeySpawner hotkeySpawner,
            IUIPauser uiPauser,
            Action<HotkeySettings> callback)
        {
            _model = model;

            _hotkeySpawner = hotkeySpawner;

            _uiPauser = uiPauser;

            _callback = callback;

            // Without a spawner the view model never subscribes, so no capture event is ever
            // handled.
            if (_hotkeySpawner != null)
            {
                _hotkeySpawner.NewHotkeySpawned += this.HotkeySpawnerNewHotkeySpawnedEventHandler;
            }
        }

        public void ActivateCapturingHotkey()
        {
            _uiPauser.PauseAllUI();

            // Capture starts on a pool thread about 100 ms after the UI is paused, so this method
            // returns without waiting for it.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(100);
                _hotkeySpawner.StartCapturing();
            });
        }

        private void HotkeySpawnerNewHotkeySpawnedEventHandler(object sender, HotkeySpawnedEventArgs hotkeySpawnedEventArgs)
        {
            // Hotkeys reported while Capturing is false are ignored.
            if (Capturing)
            {
                _uiPauser.ResumeAllUI();
                _hotkeySpawner.StopCapturing();

                _model = hotkeySpawnedEventArgs.NewHotkey;

                // Only the main key is kept; every modifier list is emptied.
                _model.ModifierKeys.Clear();
                _model.ModifierMouseButtons.Clear();
                _model.ModifierJoystickButtons.Clear();
                _model.ModifierXInputControllerButtons.Clear();

                // A Unity key code below 1, for example 0, is replaced by an unassigned setting
                // before the callback sees it.
                if (_model.ToUnityKeyCode() < 1)
                {
                    _model = new UnassignedHotkeySettings();
                }

                _callback.Invoke(_model);

                // The Info notification is marshalled to the UI thread, and Capturing is cleared
                // only after the callback has run.
                Execute.OnUIThread(() => NotifyOfPropertyChange(() => Info));

                Capturing = false;
            }
        }

        public void EnabledBindKey()
        {
            // Capturing is set before capture starts, so the handler accepts the first hotkey the
            // spawner reports.
            Capturing = true;
            ActivateCapturingHotkey();
        }

        public void UnassignKey()
        {
            _model = new UnassignedHotkeySettings();
            _callback.Invoke(_model);
            NotifyOfPropertyChange(() => Info);
        }
    }
}
