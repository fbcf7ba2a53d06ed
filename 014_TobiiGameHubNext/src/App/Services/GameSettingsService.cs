/*
 * Keeps each game's settings and profiles as JSON files in one settings directory, named
 * {gameId}.settings.json and {gameId}.{profileId}.profile.json. It also runs the registered
 * migrators over those files and over imported profile files. The loaders parse every matching
 * file with the shared contract resolver, skip files that fail and report them back instead of
 * throwing. Saves and exports go through SerializeToJson, which stamps the app version under
 * "$version". RunMigrationsAsync is a separate step that none of the loaders here call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tobii.GameHub.Next.App.Migration;
using Tobii.GameHub.Next.App.Serialization;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Core.ServiceInterfaces;
using Tobii.GameHub.Next.Infrastructure.FileSystem;
using Tobii.GameHub.Next.Infrastructure.FileSystem.InMemory;

namespace Tobii.GameHub.Next.App.Services
{
    public class GameSettingsService : IGameSettingsService
    {
        private readonly IDirectoryAccessor _gameSettingsDirectory;
        private readonly Version _appVersion;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Sorted by ascending CutOffVersion in the constructor, so both the settings migration
        /// chain and import migration run the oldest migrator first.
        /// </summary>
        private readonly List<IMigrator> _migrators;

        public GameSettingsService(IDirectoryAccessor gameSettingsDirectory, Version appVersion, IFileSystem fileSystem, params IMigrator[] migrators)
        {
            _gameSettingsDirectory = gameSettingsDirectory;
            _appVersion = appVersion;
            _fileSystem = fileSystem;
            _migrators = migrators.OrderBy(m => m.CutOffVersion).ToList();
        }

        public async Task RunMigrationsAsync()
        {
            try
            {
                if (_migrators.Count > 0)
                {
                    var inMemoryFileSystem = new InMemoryFileSystem();

                    // With n migrators this builds n+1 slots: the real file system, then the one
                    // shared in-memory system n-1 times, then the real one again. Migrator i reads
                    // slot i and writes slot i+1, so three migrators run real to memory, memory to
                    // memory, then memory to real. A single migrator runs real to real.
                    var fileSystems = Enumerable.Repeat<IFileSystem>(inMemoryFileSystem, _migrators.Count - 1).Prepend(_fileSystem).Append(_fileSystem).ToList();

                    for (var i = 0; i < _migrators.Count; i++)
                    {
                        // Only the last migrator is told to migrate up to the running app version;
                        // every earlier one gets null.
                        var upTo = i == _migrators.Count - 1 ? _appVersion : null;

                        await _migrators[i].MigrateSettingsAndProfilesAsync(fileSystems[i], fileSystems[i + 1], upTo);
                    }
                }
            }
            // Migrations abort silently.
            catch { }
        }

        public async Task<(IEnumerable<GameSettings>, IEnumerable<GameId>)> LoadAllGameSettingsAsync()
        {
            var gameSettingsDirectory = _gameSettingsDirectory.GetDirectory();

            // A missing directory gives null here, and then both returned lists are empty; only
            // the top level of the directory is searched.
            var settingsFiles = gameSettingsDirectory?.FindFiles("*.settings.json", false);

            var allSettings = new List<GameSettings>();
            var failedSettings = new List<GameId>();
            if (settingsFiles != null)
            {
                foreach (var settingsFile in settingsFiles)
                {
                    try
                    {
                        var gameSettings = JsonConvert.DeserializeObject<GameSettings>(
                            await settingsFile.ReadAllTextAsync(Encoding.UTF8), ContractResolver.SerializerSettings);

                        // A file whose content deserializes to null, such as the literal null, is
                        // skipped without being counted as failed.
                        if (gameSettings != null)
                        {
                            allSettings.Add(gameSettings);
                        }
                    }
                    catch
                    {
                        // The failed game's ID comes from the file name, so 42.settings.json
                        // yields 42, while a name whose stem is not an integer is left out of the
                        // failed list.
                        if (int.TryParse(settingsFile.Name.Substring(0, settingsFile.Name.Length - ".settings.json".Length), out var id))
                        {
                            failedSettings.Add(new GameId(id));
                        }
                    }
                }
            }

            return (allSettings, failedSettings);
        }

        public async Task SaveGameSettingsAsync(GameSettings settings)
        {
            var jsonString = SerializeToJson(settings);

            // Uses the same name pattern that LoadAllGameSettingsAsync searches for, so a saved
            // file is picked up by the next load.
            await _gameSettingsDirectory.AccessContainedFile($"{settings.Id.Value}.settings.json")
                .WriteAllTextAsync(jsonString, Encoding.UTF8);
        }

        public async Task<(IEnumerable<GameSettingsProfile>, int)> LoadProfilesAsync(GameId gameId)
        {
            var gameSettingsDirectory = _gameSettingsDirectory.GetDirectory();

            // Only profile files whose names start with this game's ID are matched; failures are
            // returned as a count because no ID is taken from their names.
            var profileFiles = gameSettingsDirectory?.FindFiles($"{gameId.Value}.*.profile.json", false);

            var allProfiles = new List<GameSettingsProfile>();
            var failedProfilesCount = 0;
            if (profileFiles != null)
            {
                foreach (var profileFile in profileFiles)
                {
                    try
                    {
                        var profile = JsonConvert.DeserializeObject<GameSettingsProfile>(
                            await profileFile.ReadAllTextAsync(Encoding.UTF8), ContractResolver.SerializerSettings);

                        if (profile != null)
                        {
                            allProfiles.Add(profile);
                        }
                    }
                    catch
                    {
                        failedProfilesCount++;
                    }
                }
            }

            return (allProfiles, failedProfilesCount);
        }

        public async Task SaveProfileAsync(GameSettingsProfile profile)
        {
            var jsonString = SerializeToJson(profile);

            // The same name pattern is used by LoadProfilesAsync and DeleteProfile, so all three
            // must change together.
            await _gameSettingsDirectory.AccessContainedFile($"{profile.GameId.Value}.{profile.Id.Value}.profile.json")
                .WriteAllTextAsync(jsonString, Encoding.UTF8);
        }

        public void DeleteProfile(GameId gameId, GameSettingsProfileId profileId)
        {
            _gameSettingsDirectory
                .AccessContainedFile($"{gameId.Value}.{profileId.Value}.profile.json")
                .Delete();
        }

        public async Task<(ExternalGameSettingsProfile, string)> LoadProfileForImportAsync(string path)
        {
            // Import resolves the path through the general file system rather than the settings
            // directory.
            var profileFile = _fileSystem.FindFile(path);

            if (profileFile != null)
            {
                var inMemoryFileSystem = new InMemoryFileSystem();

                var inMemoryFile = inMemoryFileSystem.AccessFile(path);

                IReadOnlyFile actualFile = profileFile;

                // Each migrator reads the current file and writes to the in-memory file at the
                // same path. Once a file exists there, later migrators and the final parse read
                // that migrated copy. Migrator exceptions are not caught and reach the caller.
                foreach (var migrator in _migrators)
                {
                    await migrator.MigrateProfileForImportAsync(actualFile, inMemoryFile);

                    if (inMemoryFile.GetFile() is { } migratedFile)
                    {
                        actualFile = migratedFile;
                    }
                }

                // A parse error and a null result both surface as FileLoadException, and a missing
                // file as FileNotFoundException. The returned name is the original file's name
                // without extension, even after migration.
                try
                {
                    var profile = JsonConvert.DeserializeObject<ExternalGameSettingsProfile>(
                        await actualFile.ReadAllTextAsync(Encoding.UTF8), ContractResolver.SerializerSettings);

                    if (profile != null)
                    {
                        return (profile, profileFile.NameWithoutExtension);
                    }
                }
                catch
                {
                    throw new FileLoadException();
                }

                throw new FileLoadException();
            }

            throw new FileNotFoundException();
        }

        public async Task ExportProfileAsync(ExternalGameSettingsProfile profile, string path)
        {
            var jsonString = SerializeToJson(profile);

            await _fileSystem.AccessFile(path)
                .WriteAllTextAsync(jsonString, Encoding.UTF8);
        }

        private string SerializeToJson(object obj)
        {
            // The object must serialize to a JSON object. The "$version" stamp is then added,
            // replacing any property of that name, and the result is indented.
            var jObject = JObject.FromObject(obj, JsonSerializer.CreateDefault(ContractResolver.SerializerSettings));

            jObject["$version"] = _appVersion.ToString();

            return jObject.ToString(Formatting.Indented);
        }
    }
}
