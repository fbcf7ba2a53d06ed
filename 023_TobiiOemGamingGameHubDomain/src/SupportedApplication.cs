/*
 * Base for one supported game that tracks where it is installed, persists that path with
 * per-feature enablement and settings, and turns process start and close notifications into
 * Activate and Deactivate calls that subclasses extend. ActivateProcessMonitor drives setup: it
 * loads saved settings, falls back to detecting the install directory through the
 * installed-applications repository, saves when that succeeds, and then subscribes to the process
 * event source. The IsEnabled setter activates or deactivates at once when the game is already
 * running, and usage statistics are recorded throughout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Registry;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.Prerequisites;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Exceptions;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    public abstract class SupportedApplication : DisposableBase, ISupportedApplication
    {
        private readonly IProcessEventSource _processEventSource;
        private readonly string _persistenceFolderName;
        protected readonly IUsageStatisticsRecorder _usageStatisticsRecorder;
        private readonly IInstalledApplicationsRepository _installedApplicationsRepository;
        protected readonly ISettingsPersistence _settingsPersistence;
        /// <summary>
        /// Starts false until saved settings, install detection or a caller enables the
        /// application.
        /// </summary>
        private bool _isEnabled;
        public virtual Uri WebPage { get; } = new Uri("https://vendor.example/");
        public abstract IEnumerable<string> ProcessNames { get; }
        public abstract IEnumerable<IFeature> SupportedFeatures { get; }
        protected abstract string WindowsRegistryUninstallDisplayName { get; }

        protected SupportedApplication(IProcessEventSource processEventSource, ISettingsPersistence settingsPersistence, IUsageStatisticsRecorder usageStatisticsRecorder, IInstalledApplicationsRepository installedApplicationsRepository, string title)
        {
            _processEventSource = processEventSource;
            _usageStatisticsRecorder = usageStatisticsRecorder;
            _installedApplicationsRepository = installedApplicationsRepository;
            _settingsPersistence = settingsPersistence;

            _persistenceFolderName = PathUtils.GenerateSafeFolderName(title);
            Title = title;
            _isEnabled = false;
        }

        public event Action<bool> UserDataChanged;
        public event Action PrerequisiteStatusChanged;
        public event Action IsProcessRunningChanged;

        public string Title { get; }
        public string Description { get; }
        public PrerequisiteStatus PrerequisiteStatus { get; protected set; }
        public string InstallDirectoryPath { get; protected set; }

        public bool IsEnabled {
            get { return _isEnabled; }
            // The backing field is written only after the activate or deactivate call, so
            // overrides of Activate and Deactivate still see the previous IsEnabled value.
            // Enabling consults the event source, while disabling consults the live OS process
            // list.
            set {
                if (value)
                {
                    if (IsProcessRunning)
                        TryActivateAlreadyRunningAndLog();
                }
                else
                {
                    if (IsRunning)
                        Deactivate(null);
                }
                _isEnabled = value;
            }
        }

        /// <summary>
        /// Any non-empty InstallDirectoryPath counts as installed, and the directory is not checked
        /// again here.
        /// </summary>
        public virtual bool IsInstalled => !string.IsNullOrEmpty(InstallDirectoryPath);

        public bool IsDirty { get; private set; }

        protected ApplicationUninstallRegistryKey ApplicationUninstallRegistryKey
        {
            // A new key object is built on each read from the subclass's uninstall display name.
            get { return new ApplicationUninstallRegistryKey(WindowsRegistryUninstallDisplayName); }
        }

        /// <summary>
        /// Asks the process event source, unlike IsRunning, which queries the operating system on
        /// every read.
        /// </summary>
        public bool IsProcessRunning => ProcessNames.Any(processName => _processEventSource.IsProcessRunning(processName));


        public override string ToString()
        {
            // Drops a leading "The ", so a title of "The Game" becomes "Game", and a null title
            // gives an empty string.
            if(Title != null && Title.StartsWith("The "))
            {
                return Title.Substring(4);
            }
            return Title ?? string.Empty;
        }

        public virtual async void ActivateProcessMonitor()
        {
            // Settings load first so that a saved install path wins, and detection then runs only
            // when no valid path was restored.
            await LoadSettingsAsync();
            if (TryRefreshInstallLocationInformation())
            {
                // On a successful detection the data-changed event fires twice. The first event
                // carries IsDirty true. The second follows SaveSettings clearing the flag and
                // carries false, unless the save has already failed by then.
                SaveSettings();
                RaiseUserDataChanged();
            }

            _processEventSource.ProcessStarted += ProcessEventSourceProcessStarted;
            _processEventSource.ProcessClosed += ProcessEventSourceProcessClosed;

            // Here a game already running only gets a session-start record, because activation for
            // it happens in the IsEnabled setter when it is set to true.
            if (IsRunning)
            {
                _usageStatisticsRecorder.Record("gamesession.start", Title);
                this.LogInfo($"Game session started before Game Hub: {Title}");
            }
        }

        public bool TryRefreshInstallLocationInformation()
        {
            // Does nothing once a path is known, and returns true only when a detected directory
            // exists and passes TrySetInstallLocation.
            if (!IsInstalled)
            {
                var detectedInstallLocation = DetectInstallLocation();
                if (detectedInstallLocation != null && detectedInstallLocation.Exists)
                {
                    if (TrySetInstallLocation(detectedInstallLocation))
                    {
                        IsDirty = true;
                        // Enabling here may activate the application at once if its process is
                        // already running.
                        IsEnabled = true;
                        RaiseUserDataChanged();
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual void DeactivateProcessMonitor()
        {
            _processEventSource.ProcessStarted -= ProcessEventSourceProcessStarted;
            _processEventSource.ProcessClosed -= ProcessEventSourceProcessClosed;
        }

        public virtual void Activate(ProcessInfo process)
        {
            _usageStatisticsRecorder.Record("gamesession.activate", Title);
            LogFeaturesToStatistics(ApplicationStateForStats.Activating);
            this.LogInfo($"Activating application {Title}");
            // IsProcessRunningChanged is raised from a continuation about 100 ms later, not within
            // this call, so subscribers see it after Activate has returned and possibly on another
            // thread.
            Task.Delay(100).ContinueWith(_ => IsProcessRunningChanged?.Invoke());
        }

        // We do not use the parameter processInfo here, because we want to deactivate all feature,
        // if any of the game processes are closed.
        public virtual void Deactivate(ProcessInfo process)
        {
            _usageStatisticsRecorder.Record("gamesession.deactivate", Title);
            LogFeaturesToStatistics(ApplicationStateForStats.Deactivating);
            this.LogInfo($"Deactivating application {Title}");
            Task.Delay(100).ContinueWith(_ => IsProcessRunningChanged?.Invoke());
        }

        /// <summary>
        /// IsDirty is cleared before the awaited save; a failed save is logged here and sets it
        /// again. The Select projections are lazy and are only evaluated when the persistence layer
        /// enumerates them.
        /// </summary>
        public virtual async void SaveSettings()
        {
            LogFeaturesToStatistics(ApplicationStateForStats.Saving);
            // GameExecutablePath stores the install directory, and LoadSettingsAsync accepts
            // either a file or a directory path there.
            var settings = new SupportedApplicationSettings
            {
                GameExecutablePath = InstallDirectoryPath,
                Features = SupportedFeatures.Select(f => new FeaturePersistentModel
                {
                    Id = f.Name,
                    Enabled = f.IsEnabled,
                    FeatureSettings = f.FeatureSettingsAsDictionary().Select(s => new FeatureSettingPersistentModel
                    {
                        Id = s.Key,
                        Value = s.Value
                    })
                }),
                Enabled = IsEnabled
            };
            
            IsDirty = false;
            try
            {
                await _settingsPersistence.SaveAsync(_persistenceFolderName, settings);
            }
            catch (Exception ex)
            {
                IsDirty = true;
                this.LogInfo($"Saving settings for {Title} failed: {ex.Message}");
            }
        }

        public async Task LoadSettingsAsync()
        {
            // A missing settings object or one without a path leaves the application untouched, so
            // detection can run afterwards.
            var settings = await _settingsPersistence.LoadAsync(_persistenceFolderName);
            if (settings != null && settings.GameExecutablePath != null)
            {
                this.LogInfo($"Settings loaded for {Title}.");
                settings.Features.ForEach(f =>
                {
                    if (f == null)
                    {
                        this.LogInfo("Skipping feature from settings file due to invalid data");
                        return;
                    }

                    // Saved features are matched to SupportedFeatures by name, ignoring case.
                    // Saved entries with no match are ignored, and features absent from the file
                    // keep their current state.
                    var feature = SupportedFeatures.FirstOrDefault(sf => string.Compare(sf.Name, f.Id, StringComparison.OrdinalIgnoreCase) == 0);
                    if (feature != null)
                    {
                        if (f.Enabled)
                            feature.Enable();
                        else
                            feature.Disable();

                        // ToDictionary throws if one feature's saved settings repeat an Id.
                        feature.UpdateFeatureSettings(f.FeatureSettings.ToDictionary(s => s.Id, s => s.Value));
                    }
                });

                DirectoryInfo gameDirectory;
                // An existing file path resolves to its containing folder, and any other value is
                // taken as a directory. For example, a stored path to an existing executable
                // yields the folder holding it.
                if (File.Exists(settings.GameExecutablePath))
                    gameDirectory = new FileInfo(settings.GameExecutablePath).Directory;
                else 
                    gameDirectory = new DirectoryInfo(settings.GameExecutablePath);

                // IsEnabled is restored only when the directory is accepted. If the directory no
                // longer exists, feature settings are still applied, but the path stays empty and
                // detection may fill it.
                if (TrySetInstallLocation(gameDirectory))
                {
                    IsEnabled = settings.Enabled;
                    RaiseUserDataChanged();
                }
            }
        }

        public virtual DirectoryInfo DetectInstallLocation(Dictionary<string, IInstalledApplicationInformation> gamelookup = null)
        {
            // Queries the repository by title and uninstall display name, and a hit whose install
            // path is not an existing directory counts as not found.
            var game = _installedApplicationsRepository.GetByQuery(new NameQuery(Title, WindowsRegistryUninstallDisplayName));
            if (game != null)
            {
                var path = game.InstallPath;
                if (Directory.Exists(path))
                {
                    return new DirectoryInfo(path);
                }
            }

            return null;
        }

        public bool TrySetInstallLocation(DirectoryInfo gameDirectory)
        {
            // The check takes the directory by reference, so an override can substitute another
            // one before its full path is stored.
            if (IsInstallLocationValid(ref gameDirectory))
            {
                InstallDirectoryPath = gameDirectory.FullName;
                try
                {
                    // The path is already stored when the hook runs. If the hook throws,
                    // InstallDirectoryPath keeps the new value while the wrapped exception
                    // propagates to the caller.
                    OnInstallLocationChanged(InstallDirectoryPath);
                }
                catch (Exception ex)
                {
                    throw new SupportedApplicationConfigurationException("Failed to configure " + GetType().Name + ".", ex);
                }
                return true;
            }

            return false;
        }

        protected virtual void OnInstallLocationChanged(string installLocation)
        {
        }

        protected virtual bool IsProcessValid(ProcessInfo processInfo)
        {
            return ProcessNames.Contains(processInfo.Name, StringComparer.OrdinalIgnoreCase);
        }

        protected virtual bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            if (directory == null)
            {
                return false;
            }

            // Refresh discards the existence state DirectoryInfo cached earlier, so a folder
            // deleted or created since then is judged correctly.
            directory.Refresh();
            if (!directory.Exists)
            {
                return false;
            }

            return true;
        }

        protected virtual void Configure()
        {
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            if (_processEventSource.IsNotNull())
            {
                _processEventSource.ProcessStarted -= ProcessEventSourceProcessStarted;
                _processEventSource.ProcessClosed -= ProcessEventSourceProcessClosed;
            }
        }

        protected void RaiseUserDataChanged()
        {
            // Listeners receive the current IsDirty value, which tells them whether unsaved
            // changes remain.
            UserDataChanged?.Invoke(IsDirty);
        }

        protected void RaisePrerequisiteStatusChanged()
        {
            PrerequisiteStatusChanged?.Invoke();
        }

        protected enum ApplicationStateForStats
        {
            Activating,
            Saving,
            Deactivating
        }

        protected void LogFeaturesToStatistics(ApplicationStateForStats AppState)
        {
            // Writes one statistics record per feature, carrying the title, the state, the feature
            // name and whether the feature is enabled.
            SupportedFeatures.ForEach(feature => _usageStatisticsRecorder.Record("settings.feature", Title, AppState, feature.Name, feature.IsEnabled));
        }

        // This property should be the default way of checking if the game is running,
        // but currently some games have scripts to detect when process for game is started.
        protected bool IsRunning => ProcessNames.Any(processName => Process.GetProcessesByName(processName).Any());

        /// <summary>
        /// Ignores starts while disabled or before an install path is known. A VJoyException from
        /// Activate is logged and swallowed, while other exceptions reach the event source.
        /// </summary>
        private void ProcessEventSourceProcessStarted(object sender, ProcessStartedEventArgs processStartedEventArgs)
        {
            if (!IsEnabled)
                return;

            if (string.IsNullOrEmpty(InstallDirectoryPath))
                return;

            if (IsProcessValid(processStartedEventArgs.ProcessInfo))
            {
                _usageStatisticsRecorder.Record("gamesession.start", Title);
                this.LogInfo($"Game session starting {Title}");
                try
                {
                    Activate(processStartedEventArgs.ProcessInfo);
                }
                catch (VJoyException vjoyEx)
                {
                    this.LogInfo(vjoyEx.Message);
                }
            }
        }


        private void ProcessEventSourceProcessClosed(object sender, ProcessClosedEventArgs processClosedEventArgs)
        {
            // Unlike the start handler, this does not check IsEnabled, so a closing game process
            // is deactivated even after the application was disabled.
            if (string.IsNullOrEmpty(InstallDirectoryPath))
                return;

            if (IsProcessValid(processClosedEventArgs.ProcessInfo))
            {
                _usageStatisticsRecorder.Record("gamesession.stop", Title);
                this.LogInfo($"Game session stopping {Title}");
                Deactivate(processClosedEventArgs.ProcessInfo);
            }
        }

        private void TryActivateAlreadyRunningAndLog()
        {
            try
            {
                // No process info exists for an already running game, so overrides of Activate
                // must accept null.
                Activate(null);
            }
            catch (VJoyException vjoyEx)
            {
                this.LogInfo(vjoyEx.Message);
            }
        }
    }
}
