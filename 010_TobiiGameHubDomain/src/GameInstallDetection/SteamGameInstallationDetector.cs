/*
 * Finds Steam games on disk. FindApplicationsAsync asks the path provider for the Steam directory,
 * parses steamapps/libraryfolders.vdf into flat key/value pairs, takes every value whose key
 * starts with "path" as a library folder, and reads the appmanifest*.acf files in each library's
 * steamapps folder. A game is reported only when its steamapps/common/<installdir> folder exists.
 * A failing library is logged and skipped rather than ending the scan. The game count goes to the
 * optional statistics recorder on the first call only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Next.Infrastructure.FileSystem;
using Tobii.Gaming.Common.Net.Extensions;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Path = System.IO.Path;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public class SteamGameInstallationDetector : IGameInstallationDetector
    {
        private readonly IReadOnlyFileSystem _fileSystem;
        private readonly IApplicationPathProvider _applicationPathProvider;
        private readonly ILogger _logger;
        /// <summary>
        /// Characters that disqualify a manifest's installdir value before it is combined into a
        /// path.
        /// </summary>
        private readonly HashSet<char> _forbiddenPathSymbols;
        private IStatisticsRecorder _statisticsRecorder;

        public SteamGameInstallationDetector(
            IReadOnlyFileSystem fileSystem,
            ISteamApplicationPathProvider applicationPathProvider,
            ILogger logger,
            IStatisticsRecorder statisticsRecorder = null
        )
        {
            _fileSystem = fileSystem;
            _applicationPathProvider = applicationPathProvider;
            _logger = logger;
            _statisticsRecorder = statisticsRecorder;
            _forbiddenPathSymbols = Path.GetInvalidPathChars().ToHashSet();
        }

        public async Task<ICollection<IInstalledApplicationInformation>> FindApplicationsAsync()
        {
            string steamMainDirectory = await _applicationPathProvider.FindPathAsync();
            // A missing Steam directory yields null, unlike a missing libraryfolders.vdf, which
            // leads to an empty list because no library folders are found.
            if (string.IsNullOrEmpty(steamMainDirectory) || !_fileSystem.DirectoryExists(steamMainDirectory))
            {
                RecordNumberOfDetectedGamesToStatisticsOnce(0);
                return null;
            }

            var libraryFoldersKeyValuePairs = await ReadVdfFileAsync(Path.Combine(steamMainDirectory, "steamapps", "libraryfolders.vdf"));

            IEnumerable<string> libraryFolders = GetLibraryFolders(libraryFoldersKeyValuePairs, steamMainDirectory);

            var games = new List<IInstalledApplicationInformation>();
            // Distinct drops library paths listed more than once, comparing strings exactly, so
            // paths differing only in case are both scanned.
            foreach (var folder in libraryFolders.Distinct())
            {
                try
                {
                    // Exceptions escaping ReadGameInfo are logged here so the remaining libraries
                    // are still scanned.
                    games.AddRange(await ReadGameInfo(folder));
                }
                catch (Exception e)
                {
                    _logger.Write(LogEntrySeverity.Warning, e, $"Could not read game info in folder {folder}.");
                }
            }

            RecordNumberOfDetectedGamesToStatisticsOnce(games.Count());
            return games;
        }

        /// <summary>
        /// Returns null, after logging a warning, when the file is missing, unreadable, or has no
        /// key/value lines; the caller then finds no library folders.
        /// </summary>
        private async Task<ICollection<KeyValuePair<string, string>>> ReadVdfFileAsync(string path)
        {
            var name = Path.GetFileName(path);

            IReadOnlyFile file = _fileSystem.FindFile(path);
            if (file == null)
            {
                _logger.Write(LogEntrySeverity.Warning, $"Could not find {name} in Steam application directory");
                return null;
            }

            var keyValuePairs = await LoadVdfAsync(file);
            if (keyValuePairs == null || !keyValuePairs.Any())
            {
                _logger.Write(LogEntrySeverity.Warning, $"Could not read or parse {name} in Steam application directory");
                return null;
            }

            return keyValuePairs;
        }

        /// <summary>
        /// Flattens a VDF file into key/value pairs in file order, losing nesting. Returns null
        /// when the file does not exist, on an IOException, or on null content; other exceptions
        /// propagate to the caller.
        /// </summary>
        private async Task<ICollection<KeyValuePair<string, string>>> LoadVdfAsync(IReadOnlyFile file)
        {
            if (!file.Exists)
            {
                return null;
            }

            string fileContent;
            try
            {
                fileContent = await file.ReadAllTextAsync(Encoding.UTF8);
            }
            catch (IOException e)
            {
                _logger.Write(LogEntrySeverity.Warning, e.Message);
                return null;
            }

            if (fileContent.IsNull())
            {
                _logger.Write(LogEntrySeverity.Info, $"No data loaded for {file.Path}");
                return null;
            }

            var content = new List<KeyValuePair<string, string>>();

            // Splitting on both characters separately drops the empty entry left between \r and \n
            // as well as blank lines.
            var contentLines = fileContent.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var contentLine in contentLines)
            {
                //Documentation for vdf can be found here 
                //https://developer.valvesoftware.com/wiki/VDF
                //
                //vdf files contain keys and values. These are separated
                //by tabs like this vdk_key\tvdf_value.
                //This is why we split by tab below
                var lineContentSplitByTabs = contentLine.Split(new char[] {'\t'}, StringSplitOptions.RemoveEmptyEntries);

                // Lines with fewer than two tab-separated tokens, such as braces or section names,
                // are skipped; leading indentation tabs produce empty tokens that the split
                // removes.
                if (lineContentSplitByTabs.Length <= 1)
                {
                    continue;
                }

                // Only the first two tokens count and only outer quotes are trimmed, so a line of
                // quoted installdir, tabs, then quoted Portal 2 gives the pair (installdir, Portal
                // 2).
                content.Add(new KeyValuePair<string, string>(lineContentSplitByTabs[0].Trim('"'), lineContentSplitByTabs[1].Trim('"')));
            }

            return content;
        }

        /// <summary>
        /// Only keys starting with "path" count, so a library folder is scanned only if it appears
        /// as a path entry in the file; a null collection yields no folders.
        /// </summary>
        private IEnumerable<string> GetLibraryFolders(ICollection<KeyValuePair<string, string>> libraryFolders, string steamMainDirectory)
        {
            // In newer versions of Steam the acf are located in the steam apps folder of a Steam game library.
            var libraryInfos = new List<KeyValuePair<string, string>>();

            if (libraryFolders != null)
            {
                libraryInfos.AddRange(libraryFolders.Where(kv => kv.Key.StartsWith("path")));
            }

            return libraryInfos.Select(kv => kv.Value);
        }

        private async Task<IEnumerable<IInstalledApplicationInformation>> ReadGameInfo(string folderPath)
        {
            var gamesDict = new Dictionary<string, IInstalledApplicationInformation>();

            if (!_fileSystem.DirectoryExists(folderPath))
            {
                _logger.Write(LogEntrySeverity.Info, $"Steam library folder does not exist: {folderPath}.");
                return new List<IInstalledApplicationInformation>();
            }

            var steamapps = Path.Combine(folderPath, "steamapps");
            IReadOnlyDirectory steamAppsDir = _fileSystem.FindDirectory(steamapps);
            if (steamAppsDir == null)
            {
                _logger.Write(LogEntrySeverity.Info, $"Steam steamapps folder does not exist: {steamapps}.");
                return new List<IInstalledApplicationInformation>();
            }

            // Only files ending in ".acf", matched case-sensitively, whose file name starts with
            // "appmanifest" are read.
            var manifestList = steamAppsDir.GetContainedFiles()
                                           .Where(f => f.Path.EndsWith(".acf"))
                                           .Where(f => Path.GetFileName(f.Path).StartsWith("appmanifest"));

            foreach (var manifest in manifestList)
            {
                ICollection<KeyValuePair<string, string>> manifestContent;
                try
                {
                    manifestContent = await LoadVdfAsync(manifest);
                }
                catch (Exception e)
                {
                    this._logger.Write(LogEntrySeverity.Warning, e, $"Could not read {manifest.Path}.");
                    continue;
                }

                // An existing file with no key/value lines gives an empty list rather than null;
                // it passes here and is then skipped below because installdir is missing.
                if (manifestContent == null)
                {
                    _logger.Write(LogEntrySeverity.Info, $"Could not read {manifest.Path}");
                    continue;
                }

                // First check name and installdir
                var name = manifestContent.FirstOrDefault(kv => "name".Equals(kv.Key, StringComparison.OrdinalIgnoreCase)).Value;
                // When a key is absent FirstOrDefault yields a default pair whose Value is null;
                // when a key repeats, its first occurrence wins.
                var correctedInstalldirName = manifestContent.FirstOrDefault(kv => "installdir".Equals(kv.Key, StringComparison.OrdinalIgnoreCase))
                                                                               .Value;

                // Rejects an empty installdir or one holding characters from
                // Path.GetInvalidPathChars, since it is combined into a path below.
                if (string.IsNullOrEmpty(correctedInstalldirName) || correctedInstalldirName.Any(c => _forbiddenPathSymbols.Contains(c)))
                {
                    _logger.Write(LogEntrySeverity.Info, $"Could not parse '{manifest.Path}'");

                    continue;
                }

                if (string.IsNullOrEmpty(name))
                {
                    name = correctedInstalldirName;
                }

                var installPath = Path.Combine(steamapps, "common", correctedInstalldirName);
                // A manifest whose install folder is missing adds no entry at all; games sharing a
                // name within one library collect all their existing folders in one entry.
                if (_fileSystem.DirectoryExists(installPath))
                {
                    if (!gamesDict.ContainsKey(name))
                    {
                        var info = new InstalledGameInfo(name);
                        gamesDict.Add(name, info);
                    }

                    gamesDict[name].InstallPath.Add(installPath);
                }
            }

            return gamesDict.Values.ToList();
        }

        /// <summary>
        /// Records at most once per instance: the recorder is cleared after the first call, and
        /// nothing is recorded if none was given.
        /// </summary>
        private void RecordNumberOfDetectedGamesToStatisticsOnce(int numberOfGames)
        {
            _statisticsRecorder?.Record("game_count.steam.total", new object[] {numberOfGames.ToString()});
            _statisticsRecorder = null;
        }
    }
}
