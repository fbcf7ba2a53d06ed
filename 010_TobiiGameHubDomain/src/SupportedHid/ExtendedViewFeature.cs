/*
 * Runs the extended view feature: a 120 Hz loop copies the head pose read from a tracker device
 * into a six-axis output device, and hotkeys reset the view or switch the mapping on and off.
 * Settings is an immutable record that is replaced as a whole, and any hotkey-related change
 * rebuilds the hotkeys. Start activates both devices, restarts the frame timer and starts the loop
 * before enabling the hotkeys. Stop disables the hotkeys, stops the loop and deactivates the
 * devices. The loop reads Settings on every tick, so a new record takes effect on the next tick.
 */
using System;
using System.Diagnostics;
using Autofac.Features.Indexed;
using Tobii.GameHub.Core.FeatureToggles.Toggles;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Next.Infrastructure.Input;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net;

namespace Tobii.GameHub.Domain.SupportedHid
{
    public class ExtendedViewFeature : DisposableBase, IFeature
    {
        /// <summary>
        /// The constructor turns this into a loop period of 1/120 s, about 8.3 ms. Because the
        /// constant is a double, the division is floating point and cannot truncate to zero.
        /// </summary>
        private const double LoopFrequency = 120;

        public delegate ExtendedViewFeature Factory(ISixAxisOutputHid outputHid,
            Func<Next.Core.Model.FeatureConfiguration.ExtendedView, Next.Core.Model.FeatureConfiguration.ExtendedView> configure
        );

        private readonly LoopThread _thread;
        private readonly ITobiiTrackerExtendedViewHid _tobiiTrackerExtendedViewHid;
        private readonly ISixAxisOutputHid _outputHid;
        private readonly IHotkeyFactory _hotkeyFactory;
        /// <summary>
        /// Chooses what Write receives each tick: the frame-time scale when true, and 1 when false.
        /// A null toggle counts as false.
        /// </summary>
        private readonly bool _enableGameHubInterpolation;
        private readonly Stopwatch _stopwatch;
        private readonly IStatisticsRecorder _statisticsRecorder;

        public Next.Core.Model.FeatureConfiguration.ExtendedView Configuration { get; }
        public Next.Core.Model.FeatureSettings.ExtendedView Settings { get; private set; }

        /// <summary>
        /// Volatile, so a write made on one thread is seen by reads on another. It is set to false
        /// only in HoldToDisable mode when hotkeys are built or the feature starts, and true
        /// otherwise. Each enable/disable hotkey event overwrites it.
        /// </summary>
        private volatile bool _enableMappingFromEnableDisableHotkey;
        private IHotkey _resetViewHotkey;
        private IHotkey _enableDisableHotkey;

        public ExtendedViewFeature(ITobiiTrackerExtendedViewHid tobiiTrackerExtendedViewHid,
            ISixAxisOutputHid outputHid,
            IHotkeyFactory hotkeyFactory,
            EnableGameHubInterpolationFeatureToggle enableGameHubInterpolationFeatureToggle,
            IStatisticsRecorder statisticsRecorder,
            Func<Next.Core.Model.FeatureConfiguration.ExtendedView, Next.Core.Model.FeatureConfiguration.ExtendedView> configure)
        {
            // The device's default configuration passes through the caller's configure function,
            // and the settings start from that configuration's defaults.
            Configuration = configure(tobiiTrackerExtendedViewHid.DefaultConfiguration);
            Settings = Configuration.DefaultSettings;

            _thread = new LoopThread("Extended View Feature", TimeSpan.FromSeconds(1 / LoopFrequency), ThreadLoopProcedure);
            _tobiiTrackerExtendedViewHid = tobiiTrackerExtendedViewHid;
            _outputHid = outputHid;
            _hotkeyFactory = hotkeyFactory;
            _enableGameHubInterpolation = enableGameHubInterpolationFeatureToggle?.Enabled == true;
            _stopwatch = new Stopwatch();
            _statisticsRecorder = statisticsRecorder;
            _enableMappingFromEnableDisableHotkey = true;

            // Hotkeys are first built from the default settings. Enable then goes through
            // UpdateSettings, which rebuilds them only if a hotkey field changed.
            RecreateHotkeys();
            Enable();
        }

        public void UpdateSettings(Func<Next.Core.Model.FeatureSettings.ExtendedView, Next.Core.Model.FeatureSettings.ExtendedView>
            update)
        {
            // update receives the current record and returns a new one. Settings is assigned only
            // further down, so the comparisons here are made against the old values.
            var newSettings = update(Settings);

            var hotkeyChanged = false;
            if (newSettings.EnableDisableHotkey != Settings.EnableDisableHotkey ||
                newSettings.EnableDisableHotkeyMode != Settings.EnableDisableHotkeyMode)
            {
                // A null enable/disable hotkey stays null, and RecreateHotkeys then creates no
                // hotkey for it.
                if (newSettings.EnableDisableHotkey != null)
                {
                    // Toggle mode only needs the press edge; both hold modes also need the release
                    // edge to know when the hold ends.
                    newSettings = newSettings with
                    {
                        EnableDisableHotkey = newSettings.EnableDisableHotkey with
                        {
                            TriggerOnPress = true,
                            TriggerOnRelease = newSettings.EnableDisableHotkeyMode != Next.Core.Model.EnableDisableHotkeyMode.Toggle
                        }
                    };
                }

                hotkeyChanged = true;
            }
            else if (newSettings.ResetViewHotkey != Settings.ResetViewHotkey)
            {
                // This branch is reached only when the enable/disable hotkey and its mode are
                // unchanged. If they changed, hotkeyChanged is already true and the reset hotkey
                // is rebuilt as well.
                hotkeyChanged = true;
            }

            // Unlike UpdateFeatureSettings, this path does not raise Committed.
            Settings = newSettings;
            if (hotkeyChanged)
            {
                RecreateHotkeys();
            }
        }

        public bool IsReady =>
            _tobiiTrackerExtendedViewHid.CheckAvailability() &&
            _outputHid.CheckAvailability();

        public IHid BlockingHid
        {
            get
            {
                // The output device is checked first, so when both devices are unavailable the
                // output device is returned. Null means both are available, matching IsReady.
                if (!_outputHid.CheckAvailability())
                {
                    return _outputHid;
                }

                if (!_tobiiTrackerExtendedViewHid.CheckAvailability())
                {
                    return _tobiiTrackerExtendedViewHid;
                }

                return null;
            }
        }

        public event EventHandler Started;
        public event EventHandler Stopped;

        protected virtual void OnStarted()
        {
            Started?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnStopped()
        {
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        public event Action Committed;

        public string Id => Next.Core.Model.FeatureId.ExtendedView.Value;
        public bool IsEnabled => Settings.IsEnabled;
        /// <summary>
        /// A loop that is started but paused counts as not running. RecreateHotkeys uses this value
        /// to decide whether the new hotkeys are enabled.
        /// </summary>
        public bool IsRunning => _thread.IsRunning && !_thread.IsPaused;
        public bool RequiresGaze => false;
        public bool RequiresHeadPose => false;

        public void Enable()
        {
            UpdateSettings(s => s with { IsEnabled = true });
        }

        public void Disable()
        {
            UpdateSettings(s => s with { IsEnabled = false });
        }

        public void Start(IProcessInfo process)
        {
            // Hotkeys are rebuilt while IsRunning is still false, so they come out disabled. They
            // are switched on at the end of Start, once the loop runs.
            RecreateHotkeys();
            _tobiiTrackerExtendedViewHid.Activate(process);
            _outputHid.Activate();
            _stopwatch.Restart();
            _thread.Start();
            OnStarted();

            _enableMappingFromEnableDisableHotkey = Settings.EnableDisableHotkeyMode != Next.Core.Model.EnableDisableHotkeyMode.HoldToDisable;

            if (_resetViewHotkey != null)
            {
                _resetViewHotkey.Enabled = true;
            }

            if (_enableDisableHotkey != null)
            {
                _enableDisableHotkey.Enabled = true;
            }
        }

        public void Stop()
        {
            // Hotkeys are disabled before the loop stops and the devices are deactivated, so no
            // hotkey handler acts on a device that is being shut down.
            if (_resetViewHotkey != null)
            {
                _resetViewHotkey.Enabled = false;
            }

            if (_enableDisableHotkey != null)
            {
                _enableDisableHotkey.Enabled = false;
            }

            _thread.Stop();
            OnStopped();
            _outputHid.Deactivate();
            _tobiiTrackerExtendedViewHid.Deactivate();
        }

        public void UpdateFeatureSettings(Next.Core.Model.FeatureSettings settings)
        {
            // The cast throws InvalidCastException for any other FeatureSettings subtype. The
            // record is stored as given, without the trigger-edge adjustment that UpdateSettings
            // applies.
            var newSettings = (Next.Core.Model.FeatureSettings.ExtendedView) settings;
            var hotkeysChanged =
                newSettings.EnableDisableHotkey != Settings.EnableDisableHotkey ||
                newSettings.EnableDisableHotkeyMode != Settings.EnableDisableHotkeyMode ||
                newSettings.ResetViewHotkey != Settings.ResetViewHotkey;

            Settings = (Next.Core.Model.FeatureSettings.ExtendedView)settings;

            if (hotkeysChanged)
            {
                RecreateHotkeys();
            }

            Committed?.Invoke();
        }

        public Next.Core.Model.FeatureSettings GetFeatureSettings()
        {
            return Settings;
        }

        private void ThreadLoopProcedure()
        {
            // The current settings are pushed to the tracker on every tick, so a change reaches
            // the device within one loop period.
            _tobiiTrackerExtendedViewHid.UpdateExtendedViewSettings(Settings);

            // Elapsed is read before Restart, so each tick measures the time since the previous
            // tick. The first tick measures from Start.
            var timeSinceLastFrame = _stopwatch.Elapsed;
            _stopwatch.Restart();

            // Math.Min(90, 30) is always 30.
            var targetFeedbackFrequency = Math.Min(90, 30);

            // This is the frame time multiplied by 30. At the nominal 120 Hz, a tick of about
            // 0.00833 s gives a scale of about 0.25, and a tick delayed to 1/30 s gives 1.
            var scale = timeSinceLastFrame.TotalSeconds * targetFeedbackFrequency;

            _tobiiTrackerExtendedViewHid.Read();
            _outputHid.YawDegrees = _tobiiTrackerExtendedViewHid.YawDegrees;
            _outputHid.PitchDegrees = _tobiiTrackerExtendedViewHid.PitchDegrees;
            _outputHid.RollDegrees = _tobiiTrackerExtendedViewHid.RollDegrees;
            _outputHid.XMillimeters = _tobiiTrackerExtendedViewHid.XMillimeters;
            _outputHid.YMillimeters = _tobiiTrackerExtendedViewHid.YMillimeters;
            _outputHid.ZMillimeters = _tobiiTrackerExtendedViewHid.ZMillimeters;
            _outputHid.Write(_enableGameHubInterpolation ? scale : 1);
        }

        /// <summary>
        /// Detaches the handlers from the old hotkeys before attaching new ones, so the same
        /// handler never fires twice. When a hotkey setting becomes null, the previous hotkey
        /// object is dropped.
        /// </summary>
        public void RecreateHotkeys()
        {
            if (_hotkeyFactory != null)
            {
                if (_resetViewHotkey != null)
                {
                    // The handler is detached and the old hotkey disabled before the reference is
                    // replaced, so the old hotkey stops raising events into this object.
                    _resetViewHotkey.HotkeyTriggered -= ResetViewHotkeyTriggered;
                    _resetViewHotkey.Enabled = false;
                }
                _resetViewHotkey = Settings.ResetViewHotkey != null ? _hotkeyFactory.CreateHotkey(Settings.ResetViewHotkey) : null;
                if (_resetViewHotkey != null)
                {
                    _resetViewHotkey.HotkeyTriggered += ResetViewHotkeyTriggered;
                }

                if (_enableDisableHotkey != null)
                {
                    _enableDisableHotkey.HotkeyTriggered -= EnableDisableHotkeyTriggered;
                    _enableDisableHotkey.Enabled = false;
                }
                _enableDisableHotkey = Settings.EnableDisableHotkey != null ? _hotkeyFactory.CreateHotkey(Settings.EnableDisableHotkey) : null;
                if (_enableDisableHotkey != null)
                {
                    _enableDisableHotkey.HotkeyTriggered += EnableDisableHotkeyTriggered;
                }

                // New hotkeys are enabled only while the loop is running and not paused.
                if (_resetViewHotkey != null)
                {
                    _resetViewHotkey.Enabled = IsRunning;
                }
                if (_enableDisableHotkey != null)
                {
                    _enableDisableHotkey.Enabled = IsRunning;
                }

                _enableMappingFromEnableDisableHotkey = Settings.EnableDisableHotkeyMode != Next.Core.Model.EnableDisableHotkeyMode.HoldToDisable;
            }
        }

        /// <summary>
        /// Toggle toggles the mapping on, depending on whether the view is currently paused.
        /// HoldToDisable turns it on only on release. HoldToEnable turns it on only on release as
        /// well.
        /// </summary>
        private void EnableDisableHotkeyTriggered(object sender, HotkeyTriggeredEventArgs hotkeyTriggeredEventArgs)
        {
            // A mode not listed below leaves enable false.
            var enable = false;
            switch (Settings.EnableDisableHotkeyMode)
            {
                case Next.Core.Model.EnableDisableHotkeyMode.Toggle:
                    // In Toggle mode the new state comes from the tracker: enable if it is
                    // currently paused, otherwise disable.
                    enable = _tobiiTrackerExtendedViewHid.ExtendedViewIsPaused();
                    break;
                case Next.Core.Model.EnableDisableHotkeyMode.HoldToDisable:
                    // In this mode a press event gives true and a release event gives false.
                    enable = !hotkeyTriggeredEventArgs.TriggeredOnRelease;
                    break;
                case Next.Core.Model.EnableDisableHotkeyMode.HoldToEnable:
                    // In this mode a release event gives true and a press event gives false.
                    enable = hotkeyTriggeredEventArgs.TriggeredOnRelease;
                    break;
            }

            _enableMappingFromEnableDisableHotkey = enable;

            // When disabling with ShouldResetViewOnDisable set, the tracker recentres and pauses,
            // and no statistic is recorded. Every other case records the new state and passes it
            // to the tracker.
            if (!_enableMappingFromEnableDisableHotkey && Settings.ShouldResetViewOnDisable)
            {
                _tobiiTrackerExtendedViewHid.SetExtendedViewPausedAfterRecentering();
            }
            else
            {
                _statisticsRecorder.Record("hotkey.enable.pressed", _enableMappingFromEnableDisableHotkey);
                _tobiiTrackerExtendedViewHid.SetExtendedViewEnabled(_enableMappingFromEnableDisableHotkey);
            }
        }

        private void ResetViewHotkeyTriggered(object sender, HotkeyTriggeredEventArgs hotkeyTriggeredEventArgs)
        {
            _statisticsRecorder.Record("hotkey.resetHead.pressed");
            _tobiiTrackerExtendedViewHid.ResetExtendedViewTransform();
        }

        protected override void DisposeManagedResources()
        {
            // Only the loop thread is disposed here.
            _thread.Dispose();
        }
    }
}
