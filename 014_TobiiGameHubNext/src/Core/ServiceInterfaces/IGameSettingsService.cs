/*
 * Contract for running migrations, loading and saving per-game settings and their profiles, and
 * importing or exporting a profile at a file path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.ServiceInterfaces
{
    public interface IGameSettingsService
    {
        Task RunMigrationsAsync();
        /// <summary>
        /// Returns the settings that were loaded together with a separate list of game ids.
        /// </summary>
        Task<(IEnumerable<GameSettings> Loaded, IEnumerable<GameId> Defaulted)> LoadAllGameSettingsAsync();
        Task SaveGameSettingsAsync(GameSettings settings);

        Task<(IEnumerable<GameSettingsProfile> Profiles, int InvalidCount)> LoadProfilesAsync(GameId gameId);
        Task SaveProfileAsync(GameSettingsProfile profile);
        /// <summary>
        /// DeleteProfile is the only synchronous member here; every other member returns a Task.
        /// </summary>
        void DeleteProfile(GameId gameId, GameSettingsProfileId profileId);

        Task<(ExternalGameSettingsProfile Profile, string SuggestedName)> LoadProfileForImportAsync(string path);
        Task ExportProfileAsync(ExternalGameSettingsProfile profile, string path);
    }
}
