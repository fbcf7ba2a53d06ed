using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity
{
    public class UnityGamePluginSettingsPersistence
    {
        private readonly string _rootDir;
        private readonly Version _currentVersion;

        public UnityGamePluginSettingsPersistence()
        {
            _currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

            var productName = Assembly.GetEntryAssembly()
                .GetCustomAttributes(typeof(AssemblyProductAttribute), false)
                .Cast<AssemblyProductAttribute>()
                .FirstOrDefault()?.Product;

            // The folder depends on the entry assembly's product name, so each host application
            // gets its own settings tree.
            _rootDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tobii", productName, "Settings");
        }

        public async Task SaveAsync(string gameName, IUnityGamePluginSettingsFile settings)
        {
            // The caller's object is changed: its Version is overwritten before writing.
            settings.Version = _currentVersion.ToString();

            var fullPath = Path.Combine(_rootDir, gameName, "settings.json");

            // CreateDirectory also creates missing parent folders and returns the folder unchanged
            // when it already exists.
            var dir = Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            if (!dir.Exists)
            {
                return;
            }

            // FileMode.Create truncates an existing file, so each save replaces the whole content.
            using (var file = File.Open(fullPath, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(file))
            {
                var json = JsonConvert.SerializeObject(settings, Formatting.Indented);
                await writer.WriteAsync(json);
            }
        }

        public async Task<IUnityGamePluginSettingsFile> LoadAsync(string gameName)
        {
            var fullPath = Path.Combine(_rootDir, gameName, "settings.json");

            if (!File.Exists(fullPath))
            {
                return null;
            }

            using (var file = File.OpenRead(fullPath))
            using (var reader = new StreamReader(file))
            {
                var rawJson = await reader.ReadToEndAsync();

                // The JSON is parsed twice: once for the version alone, then into the shape that
                // version selects.
                var ver = ReadFileVersion(rawJson);

                if (ver >= SettingsFile.LowestCompatibleVersion)
                {
                    return JsonConvert.DeserializeObject<SettingsFile>(rawJson);
                }

                if (ver >= OldSettingsFile.LowestCompatibleVersion)
                {
                    var oldSettingsFile = JsonConvert.DeserializeObject<OldSettingsFile>(rawJson);
                    return new SettingsFile()
                    {
                        GameExecutablePath = oldSettingsFile.GameExecutablePath,
                        Settings = oldSettingsFile.Settings
                    };
                }

                return null;
            }
        }

        private Version ReadFileVersion(string rawJson)
        {
            var versionFile = JsonConvert.DeserializeObject<JustVersionSettingsFile>(rawJson);

            if (!Version.TryParse(versionFile.Version, out var ver))
            {
                ver = new Version();
            }

            return ver;
        }

        private class SettingsFile : IUnityGamePluginSettingsFile
        {
            public static readonly Version LowestCompatibleVersion = System.Version.Parse("0.5.0.0");

            public string Version { get; set; }
            public string GameExecutablePath { get; set; }
            public Core.UnityGamePlugins.Settings.GamePluginSettings Settings { get; set; }
        }

        private class OldSettingsFile
        {
            public static readonly Version LowestCompatibleVersion = Version.Parse("0.0");

            public string GameExecutablePath { get; set; }
            public Core.UnityGamePlugins.Settings.GamePluginSettings Settings { get; set; }
        }

        private class JustVersionSettingsFile
        {
            public string Version { get; set; }
        }
    }
}
