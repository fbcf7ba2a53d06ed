/*
 * Base type for a game that gets explicit eye-tracking support. It keeps the game's install
 * directories and listens to process start and stop events. When a matching process runs while the
 * game is installed, enabled and compatible with the tracker, it activates the game's integration.
 * Activation goes through the application activation tracker: only the application the tracker
 * reports as current runs DoActivate and dispatches ActivateGame, and the others are only
 * registered as running. Settings go both ways: GetGameSettings builds an immutable snapshot,
 * while OnGameSettingsLoaded and a state subscription push feature settings back into the
 * features.
 */
using AbreVinci.Embryo.App;
using AbreVinci.Embryo.Core;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.Exceptions;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.GameHub.Domain
{
    /// <summary>
    /// Use this to implement an application, a game, that we support explicitly
    /// </summary>
    [SuppressMessage("ReSharper", "VirtualMemberNeverOverridden.Global")]
    [DebuggerDisplay("{" + nameof(GameInfo) + "." + nameof(GameInfo.Title) + "}")]
    public abstract class SupportedApplication : DisposableBase, ISupportedApplication
    {
        /// <summary>
        /// The name of the title which, populated in the registry.
        /// Otherwise there will be no auto-detection.
        /// </summary>
        protected abstract string WindowsRegistryUninstallDisplayName { get; }

        protected readonly IProcessEventSource ProcessEventSource;
        protected readonly IInstalledApplicationsRepository _installedApplicationsRepository;

        private readonly IStatisticsRecorder _statisticsRecorder;
        private readonly IApplicationActivationTracker _applicationActivationTracker;
        private readonly IMessageDispatcher<Next.Core.Message> _messageDispatcher;

        /// <summary>
        /// The actual logger for this execution
        /// </summary>
        protected readonly ILogger _logger;

        private readonly ITrackerStatusAdapter _trackerStatusAdapter;
        /// <summary>
        /// Backing flag for IsEnabled; TryRefreshInstallLocationInformation writes it directly,
        /// which skips the setter's activate/deactivate logic.
        /// </summary>
        private bool _isEnabled;
        protected bool _isActivated;
        /// <summary>
        /// Last computed tracking state; UpdateTrackingActivation logs and records statistics only
        /// when the newly computed value differs from this one.
        /// </summary>
        private bool _isTrackingActivated;
        /// <summary>
        /// Held so DisposeManagedResources can end the state stream subscription.
        /// </summary>
        private IDisposable _stateSubscription;

        public virtual string ImportantNote { get; protected set; } = "";

        protected SupportedApplication(IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            string title,
            int id,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Next.Core.Message> messageDispatcher)
        {
            ProcessEventSource = processEventSource;
            _installedApplicationsRepository = installedApplicationsRepository;
            _statisticsRecorder = statisticsRecorder;
            _logger = logger;
            _trackerStatusAdapter = trackerStatusAdapter;
            _applicationActivationTracker = applicationActivationTracker;
            _messageDispatcher = messageDispatcher;

            // The state filters below read GameInfo.Id each time a state arrives, so assigning
            // GameInfo later also changes which states they match.
            GameInfo = GameInfo.CreateDefault(new GameId(id), title);

            // Both process handlers are removed again in DisposeManagedResources.
            ProcessEventSource.ProcessStarted += ProcessEventSourceProcessStarted;
            ProcessEventSource.ProcessStopped += ProcessEventSourceProcessStopped;

            _trackerStatusAdapter.TrackerStatusChanged += TrackerStatusChanged;
            _isActivated = false;
            _isTrackingActivated = false;
            // Reacts only to states where this game is the active game but not the selected one,
            // and takes its entry from GameSettings; DistinctUntilChanged passes a settings value
            // on only when it differs from the previous one, so equal repeats do not re-apply
            // features.
            _stateSubscription = stateSubject.States
                .Where(s => s.SelectedGameId != GameInfo.Id && s.ActiveGameId == GameInfo.Id)
                .SelectNotNull(s => s.GameSettings.TryGetValue(GameInfo.Id, out var gameSettings) ? gameSettings : null)
                .DistinctUntilChanged()
                .Subscribe(LoadFeatureSettings);
        }

        /// <summary>
        /// Hook called by TrySetInstallLocation right after a new path has been added; an exception
        /// thrown here is rethrown wrapped in SupportedApplicationConfigurationException.
        /// </summary>
        protected virtual void OnInstallLocationChanged(string installLocation)
        {
        }

        /// <summary>
        /// The ref parameter lets an override swap in a different directory, and
        /// TrySetInstallLocation then stores that directory's FullName; Refresh drops cached
        /// file-system state so Exists reflects the disk now.
        /// </summary>
        protected virtual bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            if (directory.IsNotNull())
            {
                directory.Refresh();
                return directory.Exists;
            }

            return false;
        }

        /// <summary>
        /// Looks the game up by title in the installed-applications repository; a null result is
        /// allowed and handled in TryRefreshInstallLocationInformation.
        /// </summary>
        protected virtual DirectoryInfo[] DetectInstallLocation()
        {
            return _installedApplicationsRepository
                .DetectInstallLocation(new NameQuery(GameInfo.Title));
        }

        /// <summary>
        /// Override this to turn on eye tracking for this product
        /// In here (or below) you should turn the game on for eye tracking
        /// In the constructor or in OnInstallLocationChanged you should
        /// call one of TobiiGameIntegrationApi.SetApplicationLanguage,
        /// TobiiGameIntegrationApi.SetInstallLocation or
        /// TobiiGameIntegrationApi.SetEnabledForCurrentUser
        /// </summary>
        protected virtual void OnValidProcessStarted(IProcessInfo processInfo)
        {
            // By default this goes straight to the coordinated Activate path.
            Activate(processInfo);
        }

        /// <summary>
        /// Override this to turn off the actual game integration
        /// In the constructor or in OnInstallLocationChanged you
        /// should call one of TobiiGameIntegrationApi.SetApplicationLanguage(null),
        /// TobiiGameIntegrationApi.SetInstallLocation(null) or
        /// TobiiGameIntegrationApi.SetEnabledForCurrentUser(false)
        /// </summary>
        protected virtual void OnValidProcessStopped(IProcessInfo processInfo)
        {
            // By default this runs Deactivate, which also hands activation to the tracker's next
            // current application.
            Deactivate();
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                // Only a real change does anything, and activation is only touched when the game
                // is installed and a process is running: enabling a running game calls Activate
                // with the running process, and disabling it calls Deactivate.
                if (_isEnabled != value)
                {
                    _isEnabled = value;

                    if (IsInstalled && IsProcessRunning)
                    {
                        if (value)
                        {
                            Activate(GetRunningProcess());
                        }
                        else
                        {
                            Deactivate();
                        }
                    }
                }
            }
        }

        public bool IsActivated => _isActivated;

        /// <summary>
        /// Does nothing when none of the ProcessNames has a running process.
        /// </summary>
        public void Activate()
        {
            var process = GetRunningProcess();
            if (process != null)
            {
                Activate(process);
            }
        }

        /// <summary>
        /// When this is the tracker's current application it clears the flag, dispatches
        /// DeactivateGame, recomputes tracking and removes itself; otherwise it only removes itself
        /// from the tracker's running list.
        /// </summary>
        public virtual void Deactivate()
        {
            if (_applicationActivationTracker.CurrentApplication == this)
            {
                _isActivated = false;
                _messageDispatcher.DispatchMessage(new Next.Core.Message.DeactivateGame());
                LogDeactivation();
                UpdateTrackingActivation();
                _applicationActivationTracker.RemoveRunningApplication(this);
                // After removal the tracker may report another running application as current, and
                // activating it hands the integration over to that game.
                _applicationActivationTracker.CurrentApplication?.Activate();
                // IsProcessRunningChanged fires about 100 ms later on a task continuation, not on
                // the caller's thread, so handlers must not assume the calling thread.
                Task.Delay(100).ContinueWith(_ =>
                {
                    IsProcessRunningChanged?.Invoke();
                });
            }
            else
            {
                _applicationActivationTracker.RemoveRunningApplication(this);
            }
        }

        public void Activate(IProcessInfo process)
        {
            // Repeat calls while already activated do nothing.
            if (_isActivated)
            {
                return;
            }

            if (CanActivate())
            {
                // The application is registered as running even when another one stays current, so
                // Deactivate on that other one can later promote it.
                _applicationActivationTracker.AddRunningApplication(this);
                if (_applicationActivationTracker.CurrentApplication == this)
                {
                    // DoActivate runs before the message and the flag, so if it throws,
                    // _isActivated stays false while the application stays registered with the
                    // tracker.
                    DoActivate(process);
                    _messageDispatcher.DispatchMessage(new Next.Core.Message.ActivateGame(GameInfo.Id));
                    _isActivated = true;
                    LogActivation();
                    UpdateTrackingActivation();

                    Task.Delay(100).ContinueWith(_ =>
                    {
                        IsProcessRunningChanged?.Invoke();
                    });
                }
                else
                {
                    _logger.Write(LogEntrySeverity.Information,
                        $"Cannot activate {GameInfo.Title} ({GameInfo.Id.Value}), " +
                        $"{_applicationActivationTracker.CurrentApplication?.GameInfo.Title} " +
                        $"({_applicationActivationTracker.CurrentApplication?.GameInfo.Id.Value}) is already running.");
                }
            }
        }

        protected abstract void DoActivate(IProcessInfo process);

        private bool CanActivate()
        {
            // Requires the user-enabled flag and the current tracker's capability to accept this
            // game's GameInfo.
            return IsEnabled && _trackerStatusAdapter.TrackerStatus.Capability.IsGameCompatible(GameInfo);
        }

        private IProcessInfo GetRunningProcess()
        {
            // Checks names in ProcessNames order and returns the first process info found, or null
            // when none is running.
            return ProcessNames.Select(processName => ProcessEventSource.GetProcessInfo(processName))
                .FirstOrDefault(processInfo => processInfo.IsNotNull());
        }

        private void UpdateTrackingActivation()
        {
            // Because the current _isTrackingActivated feeds trackerActive, tracking that is
            // already on stays on when the tracker stops reporting active. Example: activated and
            // enabled, IsActive true gives tracking on; IsActive then false still gives on. It
            // only turns off when the game deactivates or the tracker is disabled.
            var trackerActive = _trackerStatusAdapter.TrackerStatus.IsActive || _isTrackingActivated;
            var trackingActive = _isActivated && _trackerStatusAdapter.TrackerStatus.IsEnabled && trackerActive;
            if (trackingActive != _isTrackingActivated)
            {
                _isTrackingActivated = trackingActive;
                LogTrackingActivation(trackingActive);
            }
        }

        /// <summary>
        /// The event argument is ignored; UpdateTrackingActivation reads the adapter's current
        /// status itself.
        /// </summary>
        private void TrackerStatusChanged(TrackerStatus status)
        {
            UpdateTrackingActivation();
        }

        public GameInfo GameInfo { get; set; }

        public abstract IEnumerable<string> ProcessNames { get; }
        public event Action IsProcessRunningChanged;

        public virtual bool IsProcessRunning => ProcessNames.Any(processName => ProcessEventSource.IsProcessRunning(processName));

        /// <summary>
        /// Installed means at least one install directory path is known.
        /// </summary>
        public virtual bool IsInstalled => InstallDirectoryPaths != null && !InstallDirectoryPaths.IsEmpty();

        public bool TrySetInstallLocation(DirectoryInfo gameDirectory)
        {
            // A path already in the list counts as success without validation or the
            // OnInstallLocationChanged hook; the comparison is on the exact FullName string,
            // case-sensitive.
            if (InstallDirectoryPaths.Contains(gameDirectory.FullName))
            {
                return true;
            }

            if (IsInstallLocationValid(ref gameDirectory))
            {
                // The path is added before the hook runs, so it stays in the list even if the hook
                // throws.
                InstallDirectoryPaths.Add(gameDirectory.FullName);
                try
                {
                    OnInstallLocationChanged(gameDirectory.FullName);
                }
                catch (Exception e)
                {
                    throw new SupportedApplicationConfigurationException(
                        $"Failed to configure {GetType().Name}.", e);
                }
                return true;
            }

            return false;
        }

        // NOTE: This should return a FileInfo, but not all implementations set a correct InstallLocation.
        public List<string> InstallDirectoryPaths { get; } = new List<string>();

        public event Action<bool> UserDataChanged;
        public bool IsDirty { get; private set; }
        public bool AreSettingsLoaded { get; set; }
        public abstract IEnumerable<IFeature> SupportedFeatures { get; }

        public GameSettings GetGameSettings()
        {
            // Keyed by FeatureId; ToImmutableDictionary throws if two supported features share an
            // Id.
            var featureSettings = SupportedFeatures.ToImmutableDictionary(
                feature => new FeatureId(feature.Id),
                feature => feature.GetFeatureSettings());

            // Install paths become a set, so duplicates collapse; no profiles are included and the
            // last value is null.
            return new GameSettings(
                GameInfo.Id,
                InstallDirectoryPaths.ToImmutableHashSet(),
                IsEnabled,
                featureSettings,
                ImmutableArray<GameSettingsProfileId>.Empty,
                null);
        }

        public void OnGameSettingsLoaded(GameSettings settings)
        {
            // IsEnabled is set through the property while the old paths are still in place, so a
            // running game may be activated or deactivated here before the paths from the settings
            // are applied.
            IsEnabled = settings.IsEnabled;
            InstallDirectoryPaths.Clear();
            InstallDirectoryPaths.AddRange(settings.GameExecutablePaths.ToList());
            LoadFeatureSettings(settings);
        }

        private void LoadFeatureSettings(GameSettings settings)
        {
            foreach (var pair in settings.FeatureSettings)
            {
                var featureId = pair.Key;
                var featureSettings = pair.Value;
                // Feature ids are matched case-insensitively; settings for ids with no matching
                // supported feature are skipped.
                var feature = SupportedFeatures.FirstOrDefault(supportedFeature =>
                    string.Compare(supportedFeature.Id, featureId.Value, StringComparison.OrdinalIgnoreCase) == 0);
                if (feature is null)
                {
                    continue;
                }

                // The feature is enabled or disabled before its detailed settings are applied.
                if (featureSettings.IsEnabled)
                {
                    feature.Enable();
                }
                else
                {
                    feature.Disable();
                }

                feature.UpdateFeatureSettings(featureSettings);
            }
        }

        public void RefreshInstallLocations()
        {
            // Settings are pushed and listeners notified only when the refresh reports a change; a
            // running game is then activated, since it may have just become installed.
            if (TryRefreshInstallLocationInformation())
            {
                _messageDispatcher.DispatchMessage(
                    new Next.Core.Message.UpdateSettingsFromLegacy(GetGameSettings()));
                RaiseUserDataChanged();

                if (IsInstalled && IsProcessRunning)
                {
                    Activate(GetRunningProcess());
                }
            }
        }

        protected virtual bool TryRefreshInstallLocationInformation()
        {
            // Captured before any edits: setDirty marks IsDirty only for a game that was already
            // installed, so a first-time detection does not count as dirty.
            bool wasInstalled = IsInstalled;

            // Check validity!
            Action<bool> setDirty = (isEnabled) =>
            {
                IsDirty = wasInstalled;
                // A removed path sets the enabled flag to false and a newly set path sets it to
                // true, and each call raises UserDataChanged, so one refresh can raise the event
                // several times.
                _isEnabled = isEnabled;
                RaiseUserDataChanged();
            };

            var hasChanges = false;

            if (wasInstalled)
            {
                // Going backwards keeps RemoveAt from shifting entries that have not been checked
                // yet.
                for (int i = InstallDirectoryPaths.Count - 1; i >= 0; i--)
                {
                    var removeAsInvalid = false;
                    if (InstallDirectoryPaths[i].IsNotNullAndNotEmpty())
                    {
                        var directoryInfo = new DirectoryInfo(InstallDirectoryPaths[i]);
                        if (!directoryInfo.Exists)
                        {
                            removeAsInvalid = true;
                        }
                        else
                        {
                            // Searches all subdirectories; an existing directory with no .exe file
                            // anywhere under it is dropped.
                            if (!directoryInfo.EnumerateFiles("*.exe", SearchOption.AllDirectories).Any())
                            {
                                removeAsInvalid = true;
                            }
                        }

                        // For a root directory such as a drive root, the loop moves on before
                        // removal, so such an entry is kept even when flagged invalid.
                        if (directoryInfo.Parent == null)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        removeAsInvalid = true;
                    }

                    if (removeAsInvalid)
                    {
                        InstallDirectoryPaths.RemoveAt(i);
                        setDirty(false);
                        hasChanges = true;
                    }
                }
            }

            // Check to see if we can find any new install directory
            var directories = DetectInstallLocation();
            // With nothing detected, only the result of the removal pass is returned.
            if (directories.IsNull())
            {
                return hasChanges;
            }

            foreach (var info in directories)
            {
                // TrySetInstallLocation also returns true for a path already in the list, so
                // re-detecting a known directory still calls setDirty(true) and counts as a
                // change.
                if (info.Exists && TrySetInstallLocation(info))
                {
                    setDirty(true);
                    hasChanges = true;
                }
            }
            return hasChanges;
        }

        private void RaiseUserDataChanged()
        {
            UserDataChanged?.Invoke(IsDirty);
        }

        protected override void DisposeManagedResources()
        {
            // The base cleanup runs first, then the state subscription is ended.
            base.DisposeManagedResources();
            _stateSubscription?.Dispose();
            _stateSubscription = null;
            if (ProcessEventSource.IsNotNull())
            {
                // A game still running at dispose time gets a closing deactivation log (when
                // enabled) and a stop record, so its session is reported as ended.
                if (IsProcessRunning)
                {
                    if (IsEnabled)
                    {
                        LogDeactivation();
                    }

                    LogGameStopped();
                }
                ProcessEventSource.ProcessStarted -= ProcessEventSourceProcessStarted;
                ProcessEventSource.ProcessStopped -= ProcessEventSourceProcessStopped;
            }
        }

        private void ProcessEventSourceProcessStarted(object sender, ProcessStartedEventArgs processStartedEventArgs)
        {
            // Only processes of an installed game whose name matches ProcessNames count; the start
            // is logged before the integration hook runs.
            if (IsInstalled && IsProcessValid(processStartedEventArgs.ProcessInfo))
            {
                LogGameStarted();
                OnValidProcessStarted(processStartedEventArgs.ProcessInfo);
            }
        }

        private void ProcessEventSourceProcessStopped(object sender, ProcessStoppedEventArgs processStoppedEventArgs)
        {
            if (IsInstalled && IsProcessValid(processStoppedEventArgs.ProcessInfo))
            {
                // Stopped, no matter enabled or not.
                OnValidProcessStopped(processStoppedEventArgs.ProcessInfo);
                // Logged after the hook, so the feature snapshot in LogGameStopped shows the state
                // after deactivation.
                LogGameStopped();
            }
        }

        public virtual bool IsProcessValid(IProcessInfo processInfo)
        {
            // Process names are compared case-insensitively.
            return ProcessNames.Contains(processInfo.Name, StringComparer.OrdinalIgnoreCase);
        }

        private void LogActivation()
        {
            _logger.Write(LogEntrySeverity.Information, $"Activating application {GameInfo.Title}");
        }

        private void LogDeactivation()
        {
            _logger.Write(LogEntrySeverity.Information, $"Deactivating application {GameInfo.Title}");
        }

        private void LogTrackingActivation(bool activate)
        {
            if (activate)
            {
                // Both branches send a statistics event and write a log line, keyed by the game
                // title.
                _statisticsRecorder.Record("game.activate_tracking", GameInfo.Title);
                _logger.Write(LogEntrySeverity.Information, $"Activating tracking for {GameInfo.Title}");
            }
            else
            {
                _statisticsRecorder.Record("game.deactivate_tracking", GameInfo.Title);
                _logger.Write(LogEntrySeverity.Information, $"Deactivating tracking for {GameInfo.Title}");
            }
        }

        private void LogGameStarted()
        {
            _statisticsRecorder.Record("game.start", GameInfo.Title);
            _logger.Write(LogEntrySeverity.Information, $"Game session starting {GameInfo.Title}");
            // A feature snapshot is recorded with every session start.
            LogFeatures();
        }

        private void LogGameStopped()
        {
            LogFeatures();
            _statisticsRecorder.Record("game.stop", GameInfo.Title);
            _logger.Write(LogEntrySeverity.Information, $"Game session stopping {GameInfo.Title}");
        }

        private void LogFeatures()
        {
            var features = SupportedFeatures
                .Select(f => f.Id + (f.IsEnabled ? ":1" : ":0"))
                .ToList();
            // The overall enabled flag is put first: for one feature with Id X that is off, the
            // recorded string is "Eye Tracking:1,X:0" when the game is enabled.
            features.Insert(0, IsEnabled ? "Eye Tracking:1" : "Eye Tracking:0");
            var featuresString = string.Join(",", features);
            _statisticsRecorder.Record("game.settings.feature_changed",
                GameInfo.Title,
                featuresString);
        }

        public override string ToString()
        {
            // A case-sensitive leading "The " is stripped, so a title "The Game" is shown as
            // "Game".
            if (GameInfo.Title.StartsWith("The "))
            {
                return GameInfo.Title.Substring(4);
            }
            return GameInfo.Title;
        }

        public override int GetHashCode()
        {
            // Depends only on the title, so instances with the same title hash alike, and
            // assigning a new GameInfo can change the hash.
            return 31 * GameInfo.Title.GetHashCode() * 23;
        }

        /// <summary>
        /// Gets the name used as filename for application settings
        /// </summary>
        public static string PersistenceName(GameInfo gameInfo)
        {
            // A null GameInfo gives an empty name; otherwise the title is made usable as a folder
            // name.
            return gameInfo == null ? string.Empty : PathUtils.GenerateSafeFolderName(gameInfo.Title);
        }
    }
}
