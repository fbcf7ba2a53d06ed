/*
 * Finds Steam games by taking the Steam install directory from the registry, collecting library
 * folders from config.vdf and libraryfolders.vdf, and then reading each library's appmanifest
 * files. Each manifest contributes its name and installdir, and a game is reported only when its
 * steamapps\common folder exists. All parsing goes through BluntVdfParser's flat key/value output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection
{
    public class SteamGameInstallationDetector : IApplicationInstallationDetector
    {
        private readonly SteamRegistryKey _steamRegistryInfo;

        public SteamGameInstallationDetector()
        {
            _steamRegistryInfo = new SteamRegistryKey();
        }

        /// <summary>
        /// True only when the registry entry exists and its install path is a real directory;
        /// FindApplicationsAsync returns null otherwise.
        /// </summary>
        public bool CanRun
        {
            get { return _steamRegistryInfo.IsPresent && Directory.Exists(_steamRegistryInfo.InstallPath); }
        }

        public async Task<ICollection<IInstalledApplicationInformation>> FindApplicationsAsync()
        {
            if (!CanRun)
            {
                return null;
            }

            string steamMainDirectory = _steamRegistryInfo.InstallPath;

            // A missing file is only logged. GetLibraryFolders accepts null for either input, so
            // the main directory is still scanned.
            var config = await BluntVdfParser.LoadAsync(Path.Combine(steamMainDirectory, "config", "config.vdf"));
            if (config == null)
            {
                this.LogInfo("Could not find or parse config.vdf in Steam install directory");
            }

            var libraryFolders = await BluntVdfParser.LoadAsync(Path.Combine(steamMainDirectory, "steamapps", "libraryfolders.vdf"));
            if (libraryFolders == null)
            {
                this.LogInfo("Could not find or parse libraryfolders.vdf in Steam install directory");
            }

            var games = new List<IInstalledApplicationInformation>();
            // Libraries are read one after another, and games from all of them go into one list in
            // folder order.
            ICollection<string> folders = GetLibraryFolders(config, libraryFolders, steamMainDirectory);
            foreach (string folder in folders)
            {
                games.AddRange(await ReadGameInfo(folder));
            }

            return games;
        }

        /// <summary>
        /// Takes config.vdf values whose keys begin with BaseInstallFolder and libraryfolders.vdf
        /// values whose keys are integers, such as 1 or 2, then adds the main directory. Duplicates
        /// are removed by exact string comparison, so the same folder written with different case
        /// or separators is scanned twice.
        /// </summary>
        private ICollection<string> GetLibraryFolders(ICollection<KeyValuePair<string, string>> config, ICollection<KeyValuePair<string, string>> libraryFolders, string steamMainDirectory)
        {
            var items = new List<KeyValuePair<string, string>>();

            if (config != null)
            {
                items.AddRange(config.Where(kv => kv.Key.StartsWith("BaseInstallFolder")));
            }

            if (libraryFolders != null)
            {
                items.AddRange(libraryFolders.Where(kv =>
                {
                    int result;
                    return int.TryParse(kv.Key, out result);
                }));
            }

            return items.Select(kv => kv.Value)
                        .Union(new[] { steamMainDirectory })
                        .Distinct()
                        .ToArray();
        }

        private async Task<IEnumerable<IInstalledApplicationInformation>> ReadGameInfo(string folderPath)
        {
            var steamapps = Path.Combine(folderPath, "steamapps");

            var games = new List<IInstalledApplicationInformation>();
            if (!Directory.Exists(steamapps))
            {
                return games;
            }

            // The appmanifest prefix check is case-sensitive, and other .acf files in steamapps
            // are ignored.
            var manifests = from f in Directory.GetFiles(steamapps, "*.acf")
                            where Path.GetFileName(f)?.StartsWith("appmanifest") ?? false
                            select f;

            foreach (var manifest in manifests)
            {
                ICollection<KeyValuePair<string, string>> data;
                try
                {
                    // A manifest that fails to read is logged and skipped, so one bad file does
                    // not stop the scan of the rest.
                    data = await BluntVdfParser.LoadAsync(manifest);
                }
                catch (System.Exception exc)
                {
                    this.LogInfo(string.Format("Could not read {0}: {1}", manifest, exc.Message));
                    continue;
                }

                if (data == null)
                {
                    this.LogInfo(string.Format("Could not read {0}", manifest));
                    continue;
                }

                // Because the parser flattens nested sections, the first name or installdir key
                // anywhere in the file is taken.
                var name = data.FirstOrDefault(kv => "name".Equals(kv.Key, System.StringComparison.OrdinalIgnoreCase)).Value;
                var folder = data.FirstOrDefault(kv => "installdir".Equals(kv.Key, System.StringComparison.OrdinalIgnoreCase)).Value;

                if (string.IsNullOrEmpty(folder))
                {
                    this.LogDebug(string.Format("Could not parse '{0}'", manifest));
                    continue;
                }

                // Without a name, the folder name is used, so installdir MyGame gives a game named
                // MyGame.
                if (string.IsNullOrEmpty(name))
                {
                    name = folder;
                }

                var fullPath = Path.Combine(steamapps, "common", folder);
                if (Directory.Exists(fullPath))
                {
                    games.Add(new InstalledGameInfo(name, fullPath));
                }
            }

            return games;
        }

        /// <summary>
        /// Immutable name and path pair returned to the repository.
        /// </summary>
        private class InstalledGameInfo : IInstalledApplicationInformation
        {
            public InstalledGameInfo(string name, string path)
            {
                Name = name;
                InstallPath = path;
            }

            public string Name { get; }

            public string InstallPath { get; }
        }
    }
}
