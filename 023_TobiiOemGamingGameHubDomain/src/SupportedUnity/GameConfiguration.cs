/*
 * Reads a folder's top-level plugin.json into a process name and a 64-bit flag, which pick the
 * launcher started for a game. A missing file, or JSON that fails to deserialize, yields null, so
 * callers must filter or check for null.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity
{
    public class GameConfiguration
    {
        public string ProcessName { get; set; }
        public bool IsX64 { get; set; }

        public static GameConfiguration Load(DirectoryInfo dir)
        {
            var file = dir.GetFiles("plugin.json", SearchOption.TopDirectoryOnly).FirstOrDefault();

            if (file == null)
            {
                return null;
            }

            using (var reader = new StreamReader(file.OpenRead()))
            {
                try
                {
                    return JsonConvert.DeserializeObject<GameConfiguration>(reader.ReadToEnd());
                }
                catch (Exception ex)
                {
                    // The static method has no instance of its own, so a throwaway one is created
                    // only to reach the logging extension.
                    new GameConfiguration().LogWarning($"Error reading '{file.FullName}'\r\n{ex}");
                    return null;
                }
            }
        }
    }
}
