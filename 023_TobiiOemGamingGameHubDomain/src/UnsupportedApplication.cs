/*
 * Describes a known game without working features. It tracks only the title, web page, named
 * placeholder features, install folder and Enabled flag, and persists the install path and flag.
 * Configure is the entry point: it sets the title and the persistence folder name the other
 * methods use, loads saved settings, searches for an install if none was loaded, and saves when it
 * finds a new one. Activate and Deactivate do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.Prerequisites;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    /// <summary>
    /// Application not supporting anything. Placeholder for unknown applications.
    /// </summary>
    public class UnsupportedApplication : ISupportedApplication
    {
        private readonly ISettingsPersistence _settingsPersistence;
        private readonly IInstalledApplicationsRepository _installedApplicationsRepository;
        /// <summary>
        /// Set from the title in Configure; loading and saving use it as the per-game folder key.
        /// </summary>
        private string _persistenceFolderName;

        public UnsupportedApplication(
            ISettingsPersistence settingsPersistence,
            IInstalledApplicationsRepository installedApplicationsRepository)
        {
            _settingsPersistence = settingsPersistence;
            _installedApplicationsRepository = installedApplicationsRepository;
        }

        public string Title { get; private set; }
        public string Description { get; }
        public Uri WebPage { get; private set; }
        public string InstallDirectoryPath { get; private set; }
        public IEnumerable<string> ProcessNames { get; }
        public bool IsProcessRunning { get; }
        public bool IsEnabled { get; set; }
        public PrerequisiteStatus PrerequisiteStatus { get; }
        /// <summary>
        /// True once any path string is set; the folder itself is not rechecked here.
        /// </summary>
        public bool IsInstalled => !InstallDirectoryPath.IsNullOrEmpty();
        public IEnumerable<IFeature> SupportedFeatures { get; private set; }
        public event Action<bool> UserDataChanged;
        public event Action PrerequisiteStatusChanged;
        public event Action IsProcessRunningChanged;
        public bool IsDirty { get; private set; }

        public override string ToString()
        {
            // Drops a leading "The ", so "The Game" becomes "Game"; the check is case- and
            // culture-sensitive.
            if (Title?.StartsWith("The ") == true)
            {
                return Title.Substring(4);
            }

            return Title ?? string.Empty;
        }

        public void Configure(string title, Uri webPage, params string[] featureNames)
        {
            Title = title;
            WebPage = webPage;
            // The Select is lazy, so each enumeration of SupportedFeatures creates new
            // NamedUnsupportedFeature objects.
            SupportedFeatures = featureNames.Select(n => new NamedUnsupportedFeature(n));
            _persistenceFolderName = PathUtils.GenerateSafeFolderName(title);

            // Blocks until loading completes, so a saved install path is in place before detection
            // decides whether to search.
            LoadSettingsAsync().Wait();
            if (TryRefreshInstallLocationInformation())
            {
                // Saves only when detection found a new folder; a loaded path is already stored.
                SaveSettings();
                RaiseUserDataChanged();
            }
        }

        public void Activate(ProcessInfo process)
        {
        }

        public void Deactivate(ProcessInfo process)
        {
        }

        public DirectoryInfo DetectInstallLocation(Dictionary<string, IInstalledApplicationInformation> gamelookup = null)
        {
            // Both query fields are the title, so only an entry matching the title as the
            // repository compares it is found.
            var foundGame = _installedApplicationsRepository.GetByQuery(new NameQuery(Title, Title));

            if (foundGame != null)
            {
                var foundPath = foundGame.InstallPath;
                if (Directory.Exists(foundPath))
                {
                    return new DirectoryInfo(foundPath);
                }
            }

            return null;
        }

        public bool TrySetInstallLocation(DirectoryInfo gameDirectory)
        {
            if (IsInstallLocationValid(gameDirectory))
            {
                InstallDirectoryPath = gameDirectory.FullName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is async void, so callers cannot await the write. A failed write is logged here and
        /// leaves IsDirty set; IsDirty is cleared only after the write completes.
        /// </summary>
        public async void SaveSettings()
        {
            // The install path and the Enabled state are written.
            var settings = new SupportedApplicationSettings
            {
                GameExecutablePath = InstallDirectoryPath,
                Enabled = IsEnabled
            };

            try
            {
                await _settingsPersistence.SaveAsync(_persistenceFolderName, settings);
                IsDirty = false;
            }
            catch (Exception ex)
            {
                this.LogInfo($"Saving settings for {Title} failed: {ex.Message}");
            }
        }

        private bool IsInstallLocationValid(DirectoryInfo directory)
        {
            if (directory == null)
            {
                return false;
            }

            // Refresh drops the cached existence state, so a folder created or deleted after this
            // DirectoryInfo was made is seen.
            directory.Refresh();

            return directory.Exists;
        }

        public async Task LoadSettingsAsync()
        {
            var settings = await _settingsPersistence.LoadAsync(_persistenceFolderName);
            if (settings != null)
            {
                this.LogInfo($"Settings loaded for {Title}.");

                // The saved path may name the executable or its folder. A file path is reduced to
                // its directory; anything else is taken as a directory, which must exist to be
                // accepted.
                var gamePath = File.Exists(settings.GameExecutablePath) ? new FileInfo(settings.GameExecutablePath).Directory : new DirectoryInfo(settings.GameExecutablePath);

                // Enabled is restored only with a valid install path, so a saved path that no
                // longer exists also drops the saved flag.
                if (TrySetInstallLocation(gamePath))
                {
                    IsEnabled = settings.Enabled;
                    RaiseUserDataChanged();
                }
            }
        }

        private void RaiseUserDataChanged()
        {
            UserDataChanged?.Invoke(IsDirty);
        }

        public bool TryRefreshInstallLocationInformation()
        {
            // Searches only when no path is set, so a path loaded from settings is not replaced.
            if (!IsInstalled)
            {
                var gameDirectory = DetectInstallLocation();
                if (gameDirectory != null && gameDirectory.Exists)
                {
                    if (TrySetInstallLocation(gameDirectory))
                    {
                        // A newly found install is marked dirty and enabled; IsDirty stays true
                        // until SaveSettings completes.
                        IsDirty = true;
                        IsEnabled = true;
                        RaiseUserDataChanged();
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
