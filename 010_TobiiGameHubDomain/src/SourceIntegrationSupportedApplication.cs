using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.UnityFeatures;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.FileSystem;

namespace Tobii.GameHub.Domain
{
    /// <summary>
    /// A game with eye tracking built in: it is only listed and found on disk, with its catalogue
    /// features shown; it has no settings or process handling of its own.
    /// </summary>
    public class SourceIntegrationSupportedApplication : ISupportedApplication
    {
        private readonly IInstalledApplicationsRepository _installedApplicationsRepository;
        private readonly IReadOnlyFileSystem _fileSystem;
        private readonly IMessageDispatcher<Message> _messageDispatcher;

        public SourceIntegrationSupportedApplication(GameInfo gameInfo,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IReadOnlyFileSystem fileSystem,
            IMessageDispatcher<Message> messageDispatcher)
        {
            GameInfo = gameInfo;
            _installedApplicationsRepository = installedApplicationsRepository;
            _fileSystem = fileSystem;
            _messageDispatcher = messageDispatcher;
        }

        public GameInfo GameInfo { get; set; }
        /// <summary>
        /// No note is shown for these games.
        /// </summary>
        public string ImportantNote => string.Empty;
        public List<string> InstallDirectoryPaths { get; } = new List<string>();
        /// <summary>
        /// Installed means at least one folder is known; no executable is checked.
        /// </summary>
        public bool IsInstalled => InstallDirectoryPaths.Any();

        public bool TrySetInstallLocation(DirectoryInfo gameDirectory)
        {
            // A path that is already known succeeds without touching the disk, so a folder deleted
            // since then still counts until RefreshInstallLocations drops it.
            if (InstallDirectoryPaths.Contains(gameDirectory.FullName))
            {
                return true;
            }

            if (!_fileSystem.DirectoryExists(gameDirectory.FullName))
            {
                return false;
            }

            // Paths are compared as exact strings, so the same folder written with different case
            // or a trailing separator is added as a second entry.
            InstallDirectoryPaths.Add(gameDirectory.FullName);
            return true;
        }

        /// <summary>
        /// Never raised here; IsProcessRunning is always false.
        /// </summary>
        public event Action IsProcessRunningChanged;
        public IEnumerable<string> ProcessNames => Enumerable.Empty<string>();
        public bool IsProcessRunning => false;

        /// <summary>
        /// Only RefreshInstallLocations sets this, and nothing in this class clears it.
        /// </summary>
        public bool IsDirty { get; private set; }
        public event Action<bool> UserDataChanged;

        /// <summary>
        /// Each enumeration wraps the features in new objects, so callers get different instances
        /// on every call.
        /// </summary>
        public IEnumerable<IFeature> SupportedFeatures => GameInfo.Features.Select(feature => new SourceIntegrationFeature(feature));

        public bool AreSettingsLoaded { get; set; }

        /// <summary>
        /// The features are the game's own, so no feature settings are stored.
        /// </summary>
        public GameSettings GetGameSettings()
        {
            return new GameSettings(
                GameInfo.Id,
                InstallDirectoryPaths.ToImmutableHashSet(),
                IsEnabled,
                ImmutableDictionary<FeatureId, FeatureSettings>.Empty,
                ImmutableArray<GameSettingsProfileId>.Empty,
                null);
        }

        public void OnGameSettingsLoaded(GameSettings settings)
        {
            IsEnabled = settings.IsEnabled;
            // The stored paths replace the list without an existence check;
            // RefreshInstallLocations prunes them later.
            InstallDirectoryPaths.Clear();
            InstallDirectoryPaths.AddRange(settings.GameExecutablePaths);
        }

        /// <summary>
        /// Drops folders that are gone, adds the ones found under the game's names, and reports a
        /// change to the store.
        /// </summary>
        public void RefreshInstallLocations()
        {
            var hasChanges = InstallDirectoryPaths.RemoveAll(path => !_fileSystem.DirectoryExists(path)) > 0;

            // A null detection result is treated as nothing found.
            foreach (var directory in DetectInstallLocation() ?? Array.Empty<DirectoryInfo>())
            {
                // TrySetInstallLocation rejects folders that do not exist, so a detected but
                // missing folder does not count as a change.
                if (!InstallDirectoryPaths.Contains(directory.FullName) && TrySetInstallLocation(directory))
                {
                    hasChanges = true;
                }
            }

            if (hasChanges)
            {
                IsDirty = true;
                // The whole settings snapshot is sent, and only when something was removed or
                // added.
                _messageDispatcher.DispatchMessage(new Message.UpdateSettingsFromLegacy(GetGameSettings()));
                UserDataChanged?.Invoke(IsDirty);
            }
        }

        /// <summary>
        /// Matches on the title only; subclasses may search under other names.
        /// </summary>
        protected virtual DirectoryInfo[] DetectInstallLocation()
        {
            return _installedApplicationsRepository.DetectInstallLocation(new NameQuery(GameInfo.Title));
        }

        public bool IsEnabled { get; set; }
        public bool IsActivated => false;

        public void Activate()
        {
        }
    }
}
