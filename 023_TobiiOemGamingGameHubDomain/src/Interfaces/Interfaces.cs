using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Prerequisites;

namespace Tobii.Oem.Gaming.GameHub.Domain.Interfaces
{
    /// <summary>
    /// A feature of a game: started while the game runs if enabled, with settings saved per game.
    /// </summary>
    public interface IFeature
    {
        event Action Committed;

        string Name { get; }

        bool IsEnabled { get; }

        bool IsRunning { get; }

        void Enable();

        void Disable();

        void Start();

        void Stop();

        Dictionary<string, object> FeatureSettingsAsDictionary();

        void UpdateFeatureSettings(Dictionary<string, object> settings);
    }

    /// <summary>
    /// A game in the game list: its install location, its features and whether it runs.
    /// </summary>
    public interface ISupportedApplication
    {
        event Action<bool> UserDataChanged;
        event Action PrerequisiteStatusChanged;
        event Action IsProcessRunningChanged;

        string Title { get; }

        string Description { get; }

        Uri WebPage { get; }

        string InstallDirectoryPath { get; }

        IEnumerable<string> ProcessNames { get; }

        bool IsProcessRunning { get; }

        bool IsEnabled { get; set; }

        PrerequisiteStatus PrerequisiteStatus { get; }

        bool IsInstalled { get; }

        bool IsDirty { get; }

        IEnumerable<IFeature> SupportedFeatures { get; }

        /// <summary>
        /// Tests pass a null process here, so implementations must cope with null.
        /// </summary>
        void Activate(ProcessInfo process);

        void Deactivate(ProcessInfo process);

        /// <summary>
        /// gamelookup is optional; null means no prepared lookup is supplied.
        /// </summary>
        DirectoryInfo DetectInstallLocation(Dictionary<string, IInstalledApplicationInformation> gamelookup = null);

        /// <summary>
        /// False when the folder is not accepted. The tests show that a bin or data subfolder is
        /// stored as the game's root folder instead.
        /// </summary>
        bool TrySetInstallLocation(DirectoryInfo gameDirectory);

        bool TryRefreshInstallLocationInformation();

        /// <summary>
        /// The write can finish after this returns, which is why the tests poll for a parseable
        /// file.
        /// </summary>
        void SaveSettings();

        /// <summary>
        /// Restores the saved install folder and enabled state as well as the feature settings.
        /// </summary>
        Task LoadSettingsAsync();
    }

    public interface IGameHub
    {
        IEnumerable<ISupportedApplication> SupportedApplications { get; }

        void Start();

        /// <summary>
        /// Call Start first. The tests wait on this with a 20 s limit.
        /// </summary>
        Task WaitForDataInitializedAsync();
    }

    public interface ISupportedApplicationRepo
    {
        IEnumerable<ISupportedApplication> LoadAll();
    }

    public interface IUnityGameListFactory
    {
        IEnumerable<ISupportedApplication> CreateFrom(DirectoryInfo rootDirectory);
    }

    public interface IUnsupportedApplicationsProvider
    {
        Task<IEnumerable<ISupportedApplication>> LoadAllAsync();
    }

    public interface IGeneralSettings
    {
        string CurrentVersion { get; }

        bool AutoStart { get; set; }

        bool AutoCheckForUpdates { get; set; }

        void ScanForGames();

        void CheckForUpdates();

        void ChooseScanFolders(string folder);
    }
}
