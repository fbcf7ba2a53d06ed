using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.GameHub.Domain.Persistence
{
    public class SettingsPersistence : ISettingsPersistence
    {
        private readonly string _rootDir;

        private readonly Version _currentVersion;

        public SettingsPersistence()
        {
            // Version of this assembly, written into every saved file and later compared against
            // each format's lowest compatible version.
            _currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // The product name comes from the entry assembly's AssemblyProduct attribute, so each
            // host product gets its own settings folder.
            var productName = Assembly.GetEntryAssembly()
                                      .GetCustomAttributes(typeof(AssemblyProductAttribute), false)
                                      .Cast<AssemblyProductAttribute>()
                                      .FirstOrDefault()?.Product;

            _rootDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    "Tobii",
                                    productName,
                                    "Settings");
        }

        public async Task SaveAsync(string gameName, SupportedApplicationSettings gameSettings)
        {
            // Mutates the caller's object, overwriting its Version before serialization.
            gameSettings.Version = _currentVersion.ToString();

            string filePath = Path.Combine(_rootDir, gameName, "settings.json");

            // CreateDirectory returns the existing directory when it is already there, so repeated
            // saves need no extra check.
            DirectoryInfo dir = Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            if (!dir.Exists)
            {
                return;
            }

            // FileMode.Create truncates any previous file, so each save fully replaces the old
            // settings.
            using (FileStream file = File.Open(filePath, FileMode.Create))
            using (StreamWriter writer = new StreamWriter(file))
            {
                string rawText = JsonConvert.SerializeObject(gameSettings, Formatting.Indented);

                await writer.WriteAsync(rawText);
            }
        }

        public async Task<SupportedApplicationSettings> LoadAsync(string gameName)
        {
            string path = Path.Combine(_rootDir, gameName, "settings.json");
            if (!File.Exists(path))
            {
                return null;
            }

            using (FileStream file = File.Open(path, FileMode.Open, FileAccess.Read))
            using (StreamReader reader = new StreamReader(file))
            {
                string rawText = await reader.ReadToEndAsync();
                // An empty file is treated like a missing one and returns null.
                if (rawText.Length == 0)
                {
                    return null;
                }

                var version = ReadFileVersion(rawText);
                if (version >= SupportedApplicationSettings.LowestCompatibleVersion)
                {
                    SupportedApplicationSettings settings = null;
                    try
                    {
                        settings = JsonConvert.DeserializeObject<SupportedApplicationSettings>(rawText);
                    }
                    catch (Exception e)
                    {
                        // A current-format file that fails to parse is logged and loaded as null.
                        this.LogError(string.Format("Could not parse settings file {0}", path), e);
                    }
                    return settings;
                }

                if (version >= SettingsFile.LowestCompatibleVersion)
                {
                    // Parse errors in this branch are not caught and reach the caller. Enabled and
                    // the executable path are kept, while saved features are dropped.
                    SettingsFile oldSettings = JsonConvert.DeserializeObject<SettingsFile>(rawText);

                    return new SupportedApplicationSettings
                    {
                        GameExecutablePath = oldSettings.GameExecutablePath,
                        Features = new List<FeaturePersistentModel>(),
                        Enabled = oldSettings.Enabled
                    };
                }

                if (version >= OldSettingsFile.LowestCompatibleVersion)
                {
                    OldSettingsFile oldSettings;
                    try
                    {
                        oldSettings = JsonConvert.DeserializeObject<OldSettingsFile>(rawText);
                    }
                    catch (Exception e)
                    {
                        this.LogError(string.Format("Could not parse settings file {0}", path), e);
                        return null;
                    }

                    // The oldest format holds only the executable path, so the game comes back
                    // enabled with no features.
                    return new SupportedApplicationSettings
                    {
                        GameExecutablePath = oldSettings.GameExecutablePath,
                        Features = new List<FeaturePersistentModel>(),
                        Enabled = true
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Reads just the Version property. A JSON error, a null result or an unparseable string
        /// all give new Version(), which is 0.0 and still satisfies the oldest format's 0.0 bound.
        /// </summary>
        private Version ReadFileVersion(string rawJson)
        {
            Version version;
            JustVersionSettingsFile justVersion = null;
            try
            {
                justVersion = JsonConvert.DeserializeObject<JustVersionSettingsFile>(rawJson);
            }
            catch (Exception)
            {
            }

            if (justVersion == null)
            {
                version = new Version();
            }
            else if (!Version.TryParse(justVersion.Version, out version))
            {
                version = new Version();
            }

            return version;
        }

        private class SettingsFile
        {
            public string Version { get; set; }
            public string GameExecutablePath { get; set; }

            public bool Enabled { get; set; }

            public static readonly Version LowestCompatibleVersion = System.Version.Parse("0.5.0.0");
        }

        private class OldSettingsFile
        {
            public string GameExecutablePath { get; set; }

            public static readonly Version LowestCompatibleVersion = Version.Parse("0.0");
        }

        private class JustVersionSettingsFile
        {
            public string Version { get; set; }
        }
    }
}
