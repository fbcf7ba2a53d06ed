/*
 * Holds every supported application the hub knows about and keeps their game info, stored settings
 * and install locations current. The constructor builds the initial list in a fixed order: HID
 * applications, then Unity games read from the mod directory, then source-integrated applications.
 * Lookups use FirstOrDefault by game ID, so when IDs repeat the earlier entry wins. RefreshAsync
 * works in three stages: game infos, one-time settings migrations and installed-application
 * detection run in parallel, then settings are applied to applications not yet loaded, and then
 * each application refreshes its install locations from that data.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Core;
using Tobii.GameHub.Domain.Exceptions;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Domain.SupportedUnity;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.FileSystem;

namespace Tobii.GameHub.Domain
{
    public class SupportedApplicationsRepository : ISupportedApplicationRepository
    {
        private readonly IInstalledApplicationsRepository _installedApplicationsRepository;
        /// <summary>
        /// Kept mutable because LoadAllGameInfosAsync appends newly reported source-integrated
        /// games; GetAll returns this same list, so callers see those additions.
        /// </summary>
        private readonly List<ISupportedApplication> _supportedApplications;
        private readonly IGameInfosAdapter _gameInfosAdapter;
        private readonly IReadOnlyFileSystem _fileSystem;
        private readonly IGameSettingsAdapter _gameSettingsAdapter;
        private readonly IMessageDispatcher<Message> _messageDispatcher;
        /// <summary>
        /// Set only after the first RefreshAsync whose parallel stage finishes without throwing; if
        /// that stage fails the flag stays false and the next refresh runs migrations again.
        /// </summary>
        private bool _didRunMigrations;

        public SupportedApplicationsRepository(
            IEnumerable<SupportedHidApplication> hidApplications, 
            IEnumerable<SourceIntegrationSupportedApplication> sourceIntegratedCustomSearchApplications,
            IGameHubPaths gameHubPaths,
            IUnityGameListFactory unityGameListFactory,
            IGameInfosAdapter gameInfosAdapter,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IReadOnlyFileSystem fileSystem,
            IGameSettingsAdapter gameSettingsAdapter,
            IMessageDispatcher<Message> messageDispatcher)
        {
            _gameInfosAdapter = gameInfosAdapter;
            _fileSystem = fileSystem;
            _gameSettingsAdapter = gameSettingsAdapter;
            _messageDispatcher = messageDispatcher;

            _installedApplicationsRepository = installedApplicationsRepository;
            var unityGames = unityGameListFactory.CreateFrom(gameHubPaths.UnityGameModsDirectoryPath);
            var combined = hidApplications.Concat(unityGames).Concat(sourceIntegratedCustomSearchApplications);
            _supportedApplications = combined.ToList();
        }

        public IEnumerable<ISupportedApplication> GetAll()
        {
            return _supportedApplications;
        }

        public async Task RefreshAsync()
        {
            // Migrations might need access to game install path, so we need to ensure that those run before calling RefreshInstallLocations
            if (_didRunMigrations)
            {
                await Task.WhenAll(LoadAllGameInfosAsync(), _installedApplicationsRepository.RefreshAsync());
            }
            else
            {
                await Task.WhenAll(LoadAllGameInfosAsync(), _gameSettingsAdapter.RunMigrationsAsync(), _installedApplicationsRepository.RefreshAsync());
            }
            _didRunMigrations = true;

            // Runs after the parallel stage, so applications added by LoadAllGameInfosAsync in
            // this same refresh also get their settings.
            await LoadAllGameSettingsAsync();

            foreach (var application in _supportedApplications)
            {
                application.RefreshInstallLocations();
            }
        }

        private async Task LoadAllGameInfosAsync()
        {
            var gameInfos = await _gameInfosAdapter.LoadGameInfosAsync();
            foreach (var gameInfo in gameInfos)
            {
                // Matches on game ID; an ID with no entry is added only when its info is marked
                // source-integrated, otherwise it is skipped.
                var supportedApplication = _supportedApplications.FirstOrDefault(application => application.GameInfo.Id.Equals(gameInfo.Id));
                if (supportedApplication == null)
                {
                    // New source integrated game
                    if (gameInfo.IsSourceIntegrated)
                    {
                        _supportedApplications.Add(new SourceIntegrationSupportedApplication(gameInfo,
                            _installedApplicationsRepository, _fileSystem, _messageDispatcher));
                    }

                    continue;
                }

                // A known application takes the freshly loaded info, replacing whatever the
                // constructor or an earlier refresh set.
                supportedApplication.GameInfo = gameInfo;
            }
        }

        private async Task LoadAllGameSettingsAsync()
        {
            var allSettings = await _gameSettingsAdapter.LoadGameSettingsAsync();

            var newSettings = new List<GameSettings>();
            foreach (var supportedApplication in _supportedApplications)
            {
                // AreSettingsLoaded makes this a once-per-application step, so later refreshes
                // neither reapply stored settings nor write defaults twice.
                if (!supportedApplication.AreSettingsLoaded)
                {
                    // For example, with applications A, B and C and stored settings only for B, B
                    // receives them through OnGameSettingsLoaded, A and C get default copies with
                    // IsEnabled forced to true, and all three are marked loaded.
                    var settings = allSettings.FirstOrDefault(s => s.Id == supportedApplication.GameInfo.Id);
                    if (settings != null)
                    {
                        supportedApplication?.OnGameSettingsLoaded(settings);
                    }
                    else
                    {
                        // This adds settings do Db
                        newSettings.Add(supportedApplication.GetGameSettings() with { IsEnabled = true });
                    }

                    supportedApplication.AreSettingsLoaded = true;
                }
            }

            // Called even when no defaults were collected, in which case it receives an empty
            // array.
            await _gameSettingsAdapter.SetDefaultSettingsAsync(newSettings.ToImmutableArray());
        }
    }
}
