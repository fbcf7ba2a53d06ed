/*
 * Runs a fixed-rate loop that reads head and gaze axes from the eye tracker, maps them onto a
 * six-axis output device, and writes that device on each iteration. Each pass of
 * ThreadLoopProcedure measures the elapsed time, reads the input device, calls Map, then writes
 * the output. Map centers the output axes, applies head tracking according to HeadViewMode, then
 * adds gaze steering according to GazeViewMode. Two volatile flags set by hotkey handlers gate
 * Map, and the clamped gaze-view axes carry the steering offset from one iteration to the next.
 * Settings changes rebuild the hotkeys and, while running, retune input smoothing and rebuild the
 * gaze-view axes.
 */
using System;
using System.Collections.Generic;
using Autofac.Core;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Tobii.Common.Mathematics;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Input.Events;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.HidAxes;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedHid
{
    /// <summary>
    /// Combines the worker thread from LoopedThread with the IFeature contract. Most public
    /// properties below only forward to Settings, so writes land in the shared settings object, and
    /// any PropertyChanged it raises reaches SettingsPropertyChanged.
    /// </summary>
    public abstract class InfiniteScreenHidFeature : LoopedThread, IFeature
    {
        public event EventHandler Started;
        public event EventHandler Stopped;
        /// <summary>
        /// Raised by CommitFeatureSettings with no arguments.
        /// </summary>
        public event Action Committed;

        /// <summary>
        /// Loop rate in Hz; the base constructor gets a period of 1 / 120 s, about 8.33 ms, using
        /// double division.
        /// </summary>
        private const double LoopFrequency = 120.0;

        /// <summary>
        /// Needs both devices available; BlockingHid reports which one is missing.
        /// </summary>
        public bool IsReady => InputHid.CheckAvailability() && OutputHid.CheckAvailability();

        public string Name { get; protected set; }

        /// <summary>
        /// Only a flag, set true by the constructor; neither Map nor the loop reads it.
        /// </summary>
        public bool IsEnabled { get; private set; }

        public void Enable()
        {
            IsEnabled = true;
        }

        public void Disable()
        {
            IsEnabled = false;
        }

        /// <summary>
        /// Read on the loop thread by Map and written by the reset-view hotkey handler, hence
        /// volatile. It is false while that hotkey is held down, which pauses mapping.
        /// </summary>
        private volatile bool _enableMappingFromCenterHotkey;
        /// <summary>
        /// Gates Map according to the enable/disable hotkey and EnabledHotkeyMode; RecreateHotkeys
        /// and Start set its starting value for the mode.
        /// </summary>
        private volatile bool _enableMappingFromEnabledDisableHotkey;
        /// <summary>
        /// Measures the time between loop iterations; ThreadLoopProcedure restarts it on every
        /// pass.
        /// </summary>
        private readonly Stopwatch _stopwatch;
        private TimeSpan _timeDelta;
        /// <summary>
        /// Time since the gaze last sat in a dead zone, used by IsInDeadZone for stickiness.
        /// </summary>
        private TimeSpan _timeSpentOutsideDeadZone;
        /// <summary>
        /// Time spent continuously in a dead zone, which drives the slowdown in
        /// GetDeadZoneDeaccelerationFactor.
        /// </summary>
        private TimeSpan deccelerationTime;
        private readonly SettingsToMasterTypeFactory _settingsToMasterTypeFactory;
        private IHotkey _resetViewHotkey = null;
        private IHotkey _enableDisableHotkey = null;
        /// <summary>
        /// Floor for the gaze-view range scale in Track3DoFLockGaze, equal to 1/36000. It keeps the
        /// range from collapsing to zero when the head is centered.
        /// </summary>
        private const double MinumumGazeViewYawRangeLengthNormalized = 1.0 / (360 * 100);
        private const double MinumumGazeViewPitchRangeLengthNormalized = 1.0 / (360 * 100);
        /// <summary>
        /// Holds the accumulated gaze steering offset for the elastic modes. These fields are not
        /// readonly because SettingsPropertyChanged replaces them.
        /// </summary>
        private ClampedHidAxis _gazeViewYaw;
        private ClampedHidAxis _gazeViewPitch;
        /// <summary>
        /// Intermediate head values for Track3DoFLockGaze, whose vector length sizes the gaze-view
        /// ranges.
        /// </summary>
        private readonly ClampedHidAxis _headYaw;
        private readonly ClampedHidAxis _headPitch;
        private readonly ClampedHidAxis _headRoll;
        private readonly ITobiiTracker _tobiiTracker;

        /// <summary>
        /// Assignment order matters: OutputHid and _tobiiTracker, which is InputHid, must be set
        /// before the axes are built from their ranges. Settings must also be set before the axes
        /// and RecreateHotkeys read it.
        /// </summary>
        protected InfiniteScreenHidFeature(
            ITobiiTracker tobiiTracker,
            I6AxisHid outputHid,
            SettingsToMasterTypeFactory settingsToMasterTypeFactory,
            InfiniteScreenHidSettings settings)
            : base(TimeSpan.FromSeconds(1 / LoopFrequency))
        {
            _tobiiTracker = tobiiTracker;
            // A disconnect of either device stops a running feature through HidDisconnected.
            _tobiiTracker.Disconnected += HidDisconnected;

            OutputHid = outputHid;
            OutputHid.Disconnected += HidDisconnected;

            _settingsToMasterTypeFactory = settingsToMasterTypeFactory;

            Settings = settings;

            // The gaze-view ranges start as the output ranges scaled by the configured gaze-view
            // range lengths.
            _gazeViewYaw = new ClampedHidAxis("GazeYaw", new DoubleValueRange(OutputHid.Yaw.Range).Scale(Settings.GazeViewYawRange.Length));
            _gazeViewPitch = new ClampedHidAxis("GazePitch", new DoubleValueRange(OutputHid.Pitch.Range).Scale(Settings.GazeViewPitchRange.Length));
            _headYaw = new ClampedHidAxis("HeadYaw", new DoubleValueRange(InputHid.Yaw.Range));
            _headPitch = new ClampedHidAxis("HeadPitch", new DoubleValueRange(InputHid.Pitch.Range));
            _headRoll = new ClampedHidAxis("HeadRoll", new DoubleValueRange(InputHid.Roll.Range));

            _stopwatch = new Stopwatch();
            _timeDelta = TimeSpan.Zero;

            // RecreateHotkeys below overwrites the enable flag according to EnabledHotkeyMode.
            _enableMappingFromEnabledDisableHotkey = true;
            _enableMappingFromCenterHotkey = true;

            _tobiiTracker.GazeLost += TobiiTrackerGazeLost;

            Settings.PropertyChanged += SettingsPropertyChanged;

            // Runs before the thread starts, so the hotkeys are created with Enabled set to
            // IsRunning.
            RecreateHotkeys();

            Enable();

            // Two labels joined by a CRLF line break.
            Name = "Extended View\r\nFree View";
        }

        /// <summary>
        /// Stop also deactivates both devices.
        /// </summary>
        private void HidDisconnected(object sender, EventArgs eventArgs)
        {
            if (IsRunning)
            {
                Stop();
            }
        }

        public InfiniteScreenHidSettings Settings { get; }

        /// <summary>
        /// Running means the thread is alive and its loop is not paused.
        /// </summary>
        public bool IsRunning => IsThreadAlive && !IsThreadLoopPaused;

        /// <summary>
        /// Returns the first unavailable device, checking input before output, or null when both
        /// are available.
        /// </summary>
        public IHid BlockingHid
        {
            get
            {
                if (InputHid.CheckAvailability())
                {
                    if (OutputHid.CheckAvailability())
                    {
                        return null;
                    }
                    return OutputHid;
                }
                return InputHid;
            }
        }

        public I6AxisHid OutputHid { get; }
        /// <summary>
        /// The tracker is used directly as the 8-axis input HID, so input availability and
        /// disconnects follow the tracker.
        /// </summary>
        private I8AxisHid InputHid => _tobiiTracker;

        /// <summary>
        /// Activates both devices before the loop starts reading and writing them, then enables the
        /// hotkeys.
        /// </summary>
        public void Start()
        {
            InputHid.Activate();
            OutputHid.Activate();

            // Restarting here makes the first loop delta measure from this start, not from before
            // an earlier stop.
            _stopwatch.Restart();

            StartThread();

            // In HoldHotkeyToEnable mode mapping stays off until the key is held; the other modes
            // start with mapping on.
            _enableMappingFromEnabledDisableHotkey = (Settings.EnabledHotkeyMode != EnableMode.HoldHotkeyToEnable);

            _resetViewHotkey.Enabled = true;
            _enableDisableHotkey.Enabled = true;
        }

        /// <summary>
        /// Asks the loop to stop before deactivating the devices it reads and writes, and disables
        /// the hotkeys so no reset runs while stopped.
        /// </summary>
        public void Stop()
        {
            StopThread();

            _resetViewHotkey.Enabled = false;
            _enableDisableHotkey.Enabled = false;

            InputHid.Deactivate();
            OutputHid.Deactivate();
        }

        /// <summary>
        /// Virtual; the base version only raises Committed.
        /// </summary>
        public virtual void CommitFeatureSettings()
        {
            Committed?.Invoke();
        }

        public void UpdateFeatureSettings(Dictionary<string, object> settings)
        {
            Settings.UpdateFeatureSettings(settings);
        }

        public Dictionary<string, object> FeatureSettingsAsDictionary()
        {
            return Settings.FeatureSettingsAsDictionary();
        }

        public DoubleValueRange GazeViewYawRange
        {
            get { return Settings.GazeViewYawRange; }
            set { Settings.GazeViewYawRange = value; }
        }

        public DoubleValueRange GazeViewPitchRange
        {
            get { return Settings.GazeViewPitchRange; }
            set { Settings.GazeViewPitchRange = value; }
        }

        public DoubleValueRange GazeViewYawRangeLimits
        {
            get { return Settings.GazeViewYawRangeLimits; }
            set { Settings.GazeViewYawRangeLimits = value; }
        }

        public DoubleValueRange GazeViewPitchRangeLimits
        {
            get { return Settings.GazeViewPitchRangeLimits; }
            set { Settings.GazeViewPitchRangeLimits = value; }
        }

        public bool? GazeViewYawMirrorLock
        {
            get { return Settings.GazeViewYawMirrorLock; }
            set { Settings.GazeViewYawMirrorLock = value; }
        }

        public bool? GazeViewPitchMirrorLock
        {
            get { return Settings.GazeViewPitchMirrorLock; }
            set { Settings.GazeViewPitchMirrorLock = value; }
        }

        public bool InvertYAxis
        {
            get { return Settings.InvertYAxis; }
            set { Settings.InvertYAxis = value; }
        }

        public GazeViewMode GazeViewMode
        {
            get { return Settings.GazeViewMode; }
            set { Settings.GazeViewMode = value; }
        }

        public HeadViewMode HeadViewMode
        {
            get { return Settings.HeadViewMode; }
            set { Settings.HeadViewMode = value; }
        }

        public IEnumerable<GazeViewMode> SupportedGazeViewModes
        {
            get { return Settings.SupportedGazeViewModes; }
            set { Settings.SupportedGazeViewModes = value; }
        }

        public IEnumerable<HeadViewMode> SupportedHeadViewModes
        {
            get { return Settings.SupportedHeadViewModes; }
            set { Settings.SupportedHeadViewModes = value; }
        }

        public double CameraInterpolationFactor
        {
            get { return Settings.CameraInterpolationFactor; }
            set { Settings.CameraInterpolationFactor = value; }
        }

        public SensitivityGradient GazeViewSensitivityGradient
        {
            get { return Settings.GazeViewSensitivityGradient; }
            set { Settings.GazeViewSensitivityGradient = value; }
        }

        public double GazeTrackingSmoothingFactor
        {
            get { return Settings.GazeTrackingSmoothingFactor; }
            set { Settings.GazeTrackingSmoothingFactor = value; }
        }

        public double DefaultGazeTrackingSmoothingFactor
        {
            get { return Settings.DefaultGazeTrackingSmoothingFactor; }
            set { Settings.DefaultGazeTrackingSmoothingFactor = value; }
        }

        public SensitivityGradient HeadViewSensitivityGradient
        {
            get { return Settings.HeadViewSensitivityGradient; }
            set { Settings.HeadViewSensitivityGradient = value; }
        }

        public double HeadTrackingSmoothingFactor
        {
            get { return Settings.HeadTrackingSmoothingFactor; }
            set { Settings.HeadTrackingSmoothingFactor = value; }
        }

        public double DefaultHeadTrackingSmoothingFactor
        {
            get { return Settings.DefaultHeadTrackingSmoothingFactor; }
            set { Settings.DefaultHeadTrackingSmoothingFactor = value; }
        }

        public HotkeySettings EnabledHotkeySettings
        {
            get { return Settings.EnabledHotkeySettings; }
            set { Settings.EnabledHotkeySettings = value; }
        }

        public EnableMode EnabledHotkeyMode
        {
            get { return Settings.EnabledHotkeyMode; }
            set { Settings.EnabledHotkeyMode = value; }
        }

        public bool IsCenterViewOnDisableEnabled
        {
            get { return Settings.IsCenterViewOnDisableEnabled; }
            set { Settings.IsCenterViewOnDisableEnabled = value; }
        }

        public HotkeySettings CenterViewHotkeySettings
        {
            get { return Settings.CenterViewHotkeySettings; }
            set { Settings.CenterViewHotkeySettings = value; }
        }

        public double DefaultDeadZoneStopTime
        {
            get { return Settings.DefaultDeadZoneStopTime; }
            set { Settings.DefaultDeadZoneStopTime = value; }
        }

        public float DeadZoneStickinessSecs
        {
            get { return Settings.DeadZoneStickinessSecs; }
            set { Settings.DeadZoneStickinessSecs = value; }
        }

        public List<IDeadZone> DeadZones
        {
            get { return Settings.DeadZones; }
        }

        public double DeadZoneStopTime
        {
            get { return Settings.DeadZoneStopTime; }
            set { Settings.DeadZoneStopTime = value; }
        }

        /// <summary>
        /// Produces one frame of output on each loop pass. It returns without touching the output
        /// while either gate flag is false, so the output keeps whatever it held. Otherwise it
        /// centers the output, writes head values as absolute positions, then adds gaze steering on
        /// top.
        /// </summary>
        private void Map(TimeSpan timeDelta)
        {
            if (InputHid == null || OutputHid == null)
            {
                return;
            }

            if (_enableMappingFromCenterHotkey == false)
            {
                return;
            }

            if (_enableMappingFromEnabledDisableHotkey == false)
            {
                return;
            }

            // Centering each pass keeps output values from accumulating across frames. Persistent
            // gaze offsets live in _gazeViewYaw and _gazeViewPitch instead.
            OutputHid.Yaw.Center();
            OutputHid.Pitch.Center();
            OutputHid.Roll.Center();

            switch (Settings.HeadViewMode)
            {
                // Head angles go through the head sensitivity gradient straight to the output;
                // pitch gets an extra gain of 1.75.
                case HeadViewMode.Track6DoF:
                    OutputHid.Yaw.SignedNormalizedValue =
                        Settings.HeadViewSensitivityGradient.GetValue(InputHid.Yaw.SignedNormalizedValue);
                    OutputHid.Pitch.SignedNormalizedValue =
                        Settings.HeadViewSensitivityGradient.GetValue(InputHid.Pitch.SignedNormalizedValue) * 1.75;
                    OutputHid.Roll.SignedNormalizedValue =
                        Settings.HeadViewSensitivityGradient.GetValue(InputHid.Roll.SignedNormalizedValue);
                    break;
                // Head values pass through the head axes before reaching the output. Their
                // yaw/pitch vector length then sizes the gaze-view ranges: with yaw 0.3 and pitch
                // 0.4 the length is 0.5, so the gaze ranges become the output ranges scaled by
                // 0.5.
                case HeadViewMode.Track3DoFLockGaze:
                    _headYaw.SignedNormalizedValue = Settings.HeadViewSensitivityGradient.GetValue(InputHid.Yaw.SignedNormalizedValue);
                    _headPitch.SignedNormalizedValue = Settings.HeadViewSensitivityGradient.GetValue(InputHid.Pitch.SignedNormalizedValue);
                    _headRoll.SignedNormalizedValue = Settings.HeadViewSensitivityGradient.GetValue(InputHid.Roll.SignedNormalizedValue);

                    OutputHid.Yaw.SignedNormalizedValue = _headYaw.SignedNormalizedValue;
                    OutputHid.Pitch.SignedNormalizedValue = _headPitch.SignedNormalizedValue;
                    OutputHid.Roll.SignedNormalizedValue = _headRoll.SignedNormalizedValue;

                    var headViewLength =
                        (new Vector2(_headYaw.SignedNormalizedValue, _headPitch.SignedNormalizedValue))
                            .Length();

                    var yawRangeLengthNormalized = Math.Max(headViewLength,
                        MinumumGazeViewYawRangeLengthNormalized);

                    var pitchRangeLengthNormalized = Math.Max(headViewLength,
                        MinumumGazeViewPitchRangeLengthNormalized);

                    _gazeViewYaw.Range = new DoubleValueRange(OutputHid.Yaw.Range).Scale(yawRangeLengthNormalized);
                    _gazeViewPitch.Range = new DoubleValueRange(OutputHid.Pitch.Range).Scale(pitchRangeLengthNormalized);

                    break;
            }

            // FreeView leaves only the head mapping in the output.
            switch (Settings.GazeViewMode)
            {
                case GazeViewMode.FreeView:
                    return;
            }

            // Computed once per pass, because GetDeadZoneDeaccelerationFactor advances the
            // dead-zone timers as a side effect.
            var aspectRatioCorrectionFactor = GetAspectRatioCorrectionFactor();
            var deadZoneDeaccelerationFactor = GetDeadZoneDeaccelerationFactor(timeDelta);

            // Ratio of the gaze-view range to the output range. The double.Epsilon floor keeps the
            // divisions below finite. At a ratio of 0.5 each gaze step is doubled in the gaze
            // axis's own normalized units.
            var yawRangeScaleFactor = Math.Max(_gazeViewYaw.Range.Length / OutputHid.Yaw.Range.Length,
                double.Epsilon);

            var pitchRangeScaleFactor = Math.Max(_gazeViewPitch.Range.Length / OutputHid.Pitch.Range.Length,
                double.Epsilon);

            switch (Settings.GazeViewMode)
            {
                // Absolute steering: the output follows the gaze direction from the center, scaled
                // by twice the gradient of the gaze distance. Gaze at (0.3, 0.4) has length 0.5
                // and direction (0.6, 0.8); if the gradient returns 0.25, the result is (0.3, 0.4)
                // before the dead-zone factor.
                case GazeViewMode.HardLockedEyeView:
                    {
                        var gazePointNormalized = new Vector2(InputHid.GazeX.SignedNormalizedValue * aspectRatioCorrectionFactor,
                            InputHid.GazeY.SignedNormalizedValue);

                        var gazePointLength = gazePointNormalized.Length();
                        // Normalizing a zero vector would give NaN, so centered gaze yields zero.
                        var normalizedGazePoint = gazePointLength > 0 ? Vector2.Normalize(gazePointNormalized) : Vector2.Zero;
                        normalizedGazePoint *= Settings.GazeViewSensitivityGradient.GetValue(gazePointLength) * 2;
                        // Only this mode applies InvertYAxis.
                        normalizedGazePoint.Y *= Settings.InvertYAxis ? -1 : 1;

                        OutputHid.Yaw.SignedNormalizedValue = normalizedGazePoint.X * deadZoneDeaccelerationFactor;
                        OutputHid.Pitch.SignedNormalizedValue = normalizedGazePoint.Y * deadZoneDeaccelerationFactor;
                        break;
                    }
                // Moves the gaze-view offset toward the gaze point, at a speed set by the gradient
                // of their distance, so the view settles when the offset reaches the gaze. With a
                // gradient of 0.6 and a delta of 1/120 s, a step is 0.005 long before scaling.
                case GazeViewMode.ElasticEyeView:
                    {

                        var gazePointNormalized = new Vector2((InputHid.GazeX.SignedNormalizedValue - _gazeViewYaw.SignedNormalizedValue) * aspectRatioCorrectionFactor,
                            InputHid.GazeY.SignedNormalizedValue - _gazeViewPitch.SignedNormalizedValue);

                        var gazePointLength = gazePointNormalized.Length();
                        var normalizedGazePoint = gazePointLength > 0 ? Vector2.Normalize(gazePointNormalized) : Vector2.Zero;
                        normalizedGazePoint *= Settings.GazeViewSensitivityGradient.GetValue(gazePointLength) *
                                               timeDelta.TotalSeconds;

                        _gazeViewYaw.SignedNormalizedValue += normalizedGazePoint.X / yawRangeScaleFactor *
                                                              deadZoneDeaccelerationFactor;
                        _gazeViewPitch.SignedNormalizedValue += normalizedGazePoint.Y / pitchRangeScaleFactor *
                                                                deadZoneDeaccelerationFactor;

                        // CenterDeltaValue, the offset of the gaze axis from its center, is added
                        // to the already-centered output.
                        OutputHid.Yaw.Value += _gazeViewYaw.CenterDeltaValue;
                        OutputHid.Pitch.Value += _gazeViewPitch.CenterDeltaValue;

                        break;
                    }
                // Uses the raw gaze position rather than its distance from the offset, so the view
                // keeps drifting as long as gaze stays off center, scaled by elapsed time.
                case GazeViewMode.AelasticEyeView:
                    {
                        var gazePointNormalized = new Vector2(InputHid.GazeX.SignedNormalizedValue * aspectRatioCorrectionFactor,
                            InputHid.GazeY.SignedNormalizedValue);

                        var gazePointLength = gazePointNormalized.Length();
                        var normalizedGazePoint = gazePointLength > 0 ? Vector2.Normalize(gazePointNormalized) : Vector2.Zero;
                        normalizedGazePoint *= Settings.GazeViewSensitivityGradient.GetValue(gazePointLength) *
                                               timeDelta.TotalSeconds;

                        _gazeViewYaw.SignedNormalizedValue += normalizedGazePoint.X / yawRangeScaleFactor *
                            deadZoneDeaccelerationFactor;
                        _gazeViewPitch.SignedNormalizedValue += normalizedGazePoint.Y / pitchRangeScaleFactor *
                            deadZoneDeaccelerationFactor;

                        OutputHid.Yaw.Value += _gazeViewYaw.CenterDeltaValue;
                        OutputHid.Pitch.Value += _gazeViewPitch.CenterDeltaValue;

                        break;
                    }
            }
        }

        /// <summary>
        /// Order is read, map, write on every pass. pollDelta is elapsed seconds times the slower
        /// of the gaze and head rates, i.e. the expected number of tracker samples: 1/120 s at 90
        /// Hz gives 0.75.
        /// </summary>
        protected sealed override void ThreadLoopProcedure()
        {
            _timeDelta = _stopwatch.Elapsed;
            _stopwatch.Restart();
            var pollFrequency = Math.Min(_tobiiTracker.DeviceInfo.GazeTrackingFrequency,
                _tobiiTracker.DeviceInfo.HeadTrackingFrequency);
            var pollDelta = _timeDelta.TotalSeconds * pollFrequency;
            InputHid.Read(pollDelta);
            Map(_timeDelta);
            OutputHid.Write(pollDelta);
        }

        /// <summary>
        /// Raises Started after the base hook runs.
        /// </summary>
        protected sealed override void OnThreadStarted()
        {
            base.OnThreadStarted();
            OnStarted();
        }

        /// <summary>
        /// Raises Stopped after the base hook runs.
        /// </summary>
        protected sealed override void OnThreadStopped()
        {
            base.OnThreadStopped();
            OnStopped();
        }

        /// <summary>
        /// Detaches the GazeLost and PropertyChanged handlers attached in the constructor.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            _tobiiTracker.GazeLost -= TobiiTrackerGazeLost;
            Settings.PropertyChanged -= SettingsPropertyChanged;
        }

        protected virtual void OnStarted()
        {
            Started?.Invoke(this, new EventArgs());
        }

        protected virtual void OnStopped()
        {
            Stopped?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Any dead zone containing the point, tested against the screen size in pixels, resets the
        /// outside timer and returns true. Outside every zone the method still returns true until
        /// DeadZoneStickinessSecs have accumulated: with 0.5 s at 120 Hz that is roughly 60
        /// iterations.
        /// </summary>
        protected bool IsInDeadZone(TimeSpan deltaTime, Point point)
        {
            var isInAnyDeadZone = Settings.DeadZones.Any(
                deadZone =>
                    deadZone.Contains(point, (int)_tobiiTracker.DeviceInfo.ScreenWidthInPixels,
                        (int)_tobiiTracker.DeviceInfo.ScreenHeightInPixels));

            if (isInAnyDeadZone)
            {
                _timeSpentOutsideDeadZone = TimeSpan.Zero;
                return true;
            }

            _timeSpentOutsideDeadZone += deltaTime;

            return _timeSpentOutsideDeadZone < TimeSpan.FromSeconds(Settings.DeadZoneStickinessSecs);
        }

        /// <summary>
        /// Losing gaze recenters the gaze steering offset so it does not stay where the gaze was
        /// last seen.
        /// </summary>
        private void TobiiTrackerGazeLost(object sender, EventArgs eventArgs)
        {
            if (IsRunning)
            {
                ResetGazeView();
            }
        }

        /// <summary>
        /// Because PropertyChanged fires for each setting, this can run many times during a bulk
        /// update.
        /// </summary>
        private void SettingsPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Hotkeys are rebuilt on every settings change, because a hotkey binding or mode may
            // have changed; also while stopped, so settings loaded before the game runs take effect.
            RecreateHotkeys();

            if (IsRunning)
            {
                if (InputHid.IsNotNull())
                {
                    // Smoothing settings are raised to the power 2.5, so 0.5 becomes about 0.177.
                    // Only axes that are DampenedHidAxis instances receive the new scale.
                    var gazeSmoothingFactor = Math.Pow(Settings.GazeTrackingSmoothingFactor, 2.5);

                    if (InputHid.GazeX is DampenedHidAxis gazeXAxis)
                    {
                        gazeXAxis.SensitivityGradient.Scale = gazeSmoothingFactor;
                    }

                    if (InputHid.GazeY is DampenedHidAxis gazeYAxis)
                    {
                        gazeYAxis.SensitivityGradient.Scale = gazeSmoothingFactor;
                    }

                    var headSmoothingFactor = Math.Pow(Settings.HeadTrackingSmoothingFactor, 2.5);

                    if (InputHid.Yaw is DampenedHidAxis yawAxis)
                    {
                        yawAxis.SensitivityGradient.Scale = headSmoothingFactor;
                    }

                    if (InputHid.Pitch is DampenedHidAxis pitchAxis)
                    {
                        pitchAxis.SensitivityGradient.Scale = headSmoothingFactor;
                    }
                }

                // Replaced by new axes built from the current range settings, so any offset held
                // by the old objects is dropped.
                _gazeViewYaw = new ClampedHidAxis(new DoubleValueRange(OutputHid.Yaw.Range).Scale(Settings.GazeViewYawRange.Length));
                _gazeViewPitch = new ClampedHidAxis(new DoubleValueRange(OutputHid.Pitch.Range).Scale(Settings.GazeViewPitchRange.Length));
            }
        }

        /// <summary>
        /// Toggle flips the flag on each event it receives. HoldHotkeyToEnable turns mapping on at
        /// press and off at release, and HoldHotkeyToDisable does the reverse.
        /// </summary>
        private void EnableDisableHotkeyTriggered(object sender, HotkeyTriggeredEventArgs hotkeyTriggeredEventArgs)
        {
            switch (Settings.EnabledHotkeyMode)
            {
                case EnableMode.ToggleHotkeyToEnable:
                    _enableMappingFromEnabledDisableHotkey = !_enableMappingFromEnabledDisableHotkey;
                    break;
                case EnableMode.HoldHotkeyToEnable:
                    _enableMappingFromEnabledDisableHotkey = !hotkeyTriggeredEventArgs.TriggeredOnRelease;
                    break;
                case EnableMode.HoldHotkeyToDisable:
                    _enableMappingFromEnabledDisableHotkey = hotkeyTriggeredEventArgs.TriggeredOnRelease;
                    break;
            }

            // When mapping turns off, the view is recentered if configured; HardLockedEyeView
            // always recenters.
            if (!_enableMappingFromEnabledDisableHotkey)
            {
                if (Settings.IsCenterViewOnDisableEnabled || Settings.GazeViewMode == GazeViewMode.HardLockedEyeView)
                {
                    ResetView();
                }
            }
        }

        /// <summary>
        /// A press recenters and pauses mapping; the release resumes it. Both events are logged.
        /// </summary>
        private void ResetViewHotkeyTriggered(object sender, HotkeyTriggeredEventArgs hotkeyTriggeredEventArgs)
        {
            this.LogInfo($"Reset view hotkey triggered: {(hotkeyTriggeredEventArgs.TriggeredOnRelease ? "release" : "press")}");

            if (!hotkeyTriggeredEventArgs.TriggeredOnRelease)
            {
                ResetView();
            }

            _enableMappingFromCenterHotkey = hotkeyTriggeredEventArgs.TriggeredOnRelease;
        }

        /// <summary>
        /// Old handlers are detached before replacement so discarded hotkeys no longer drive this
        /// feature. New hotkeys are enabled only while running.
        /// </summary>
        private void RecreateHotkeys()
        {
            if (_resetViewHotkey != null)
            {
                _resetViewHotkey.HotkeyTriggered -= ResetViewHotkeyTriggered;
            }

            _resetViewHotkey = _settingsToMasterTypeFactory.CreateMasterTypeFromSettings<HotkeySettings, IHotkey>(Settings.CenterViewHotkeySettings);
            _resetViewHotkey.HotkeyTriggered += ResetViewHotkeyTriggered;

            if (_enableDisableHotkey != null)
            {
                _enableDisableHotkey.HotkeyTriggered -= EnableDisableHotkeyTriggered;
            }

            _enableDisableHotkey = _settingsToMasterTypeFactory.CreateMasterTypeFromSettings<HotkeySettings, IHotkey>(Settings.EnabledHotkeySettings);
            _enableDisableHotkey.HotkeyTriggered += EnableDisableHotkeyTriggered;

            _resetViewHotkey.Enabled = IsRunning;
            _enableDisableHotkey.Enabled = IsRunning;

            // Resets the enable flag to the mode default, so a settings change drops any current
            // toggle state.
            _enableMappingFromEnabledDisableHotkey = (Settings.EnabledHotkeyMode != EnableMode.HoldHotkeyToEnable);
        }

        /// <summary>
        /// Clears the gaze offsets, rebases the head pose, then centers every output axis.
        /// </summary>
        private void ResetView()
        {
            ResetGazeView();
            ResetHeadView();
            OutputHid.CenterAllAxis();
        }

        private void ResetGazeView()
        {
            _gazeViewYaw.Center();
            _gazeViewPitch.Center();
        }

        /// <summary>
        /// SetCurrentValueAsCenter makes the current head pose the new neutral for all six input
        /// axes.
        /// </summary>
        private void ResetHeadView()
        {
            _headYaw.Center();
            _headPitch.Center();

            InputHid.Yaw.SetCurrentValueAsCenter();
            InputHid.Pitch.SetCurrentValueAsCenter();
            InputHid.Roll.SetCurrentValueAsCenter();
            InputHid.X.SetCurrentValueAsCenter();
            InputHid.Y.SetCurrentValueAsCenter();
            InputHid.Z.SetCurrentValueAsCenter();
        }

        /// <summary>
        /// Ratio of the gaze X range length to the Y range length. With lengths 2 and 1, horizontal
        /// gaze distances count double in Map.
        /// </summary>
        private double GetAspectRatioCorrectionFactor()
        {
            return InputHid.GazeX.Range.Length / InputHid.GazeY.Range.Length;
        }

        /// <summary>
        /// Returns 1 outside a dead zone. Inside, it returns (1 - min(1, t / stopTime))², where t
        /// is the time spent inside. With a stop time of 0.5 s and t = 0.25 s, the result is 0.25;
        /// from t = 0.5 s on it is 0. A stop time of 0 hits the epsilon floor and gives 0 at once.
        /// </summary>
        private double GetDeadZoneDeaccelerationFactor(TimeSpan timeDelta)
        {
            var factor = 1.0;

            // Y is flipped to 1 - y, so dead zones are tested with Y measured from the opposite
            // edge to the input axis.
            if (IsInDeadZone(timeDelta, new Point(InputHid.GazeX.NormalizedValue, 1 - InputHid.GazeY.NormalizedValue)))
            {
                deccelerationTime += timeDelta;
                factor = Math.Pow(1 - Math.Min(1.0, deccelerationTime.TotalSeconds / Math.Max(Settings.DeadZoneStopTime, double.Epsilon)), 2);
            }
            else
            {
                deccelerationTime = TimeSpan.Zero;
            }

            return factor;
        }
    }
}
