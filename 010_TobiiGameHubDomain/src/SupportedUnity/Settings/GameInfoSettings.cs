/*
 * Reads game metadata from a gamehub.json file in a given directory using Json.NET, which fills
 * the public settable properties from matching JSON properties. Load returns null both when the
 * file is absent and when its content cannot be deserialized, and it logs only the second case.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Domain.SupportedUnity.Settings
{
    public class GameInfoSettings
    {
        public string Identifier { get; set; }

        public string DisplayName { get; set; }

        public int Id { get; set; }

        public string WebPage { get; set; }

        public string ImportantNote { get; set; }

        public ICollection<object> Settings { get; set; }

        public static GameInfoSettings Load(DirectoryInfo dir, ILogger logger)
        {
            // Only the directory itself is searched, not its subdirectories. A missing file is
            // treated as a normal outcome, not an error, so nothing is logged.
            FileInfo info = dir.GetFiles("gamehub.json", SearchOption.TopDirectoryOnly).FirstOrDefault();
            if (info == null)
            {
                return null;
            }

            using (StreamReader reader = new StreamReader(info.OpenRead()))
            {
                try
                {
                    return JsonConvert.DeserializeObject<GameInfoSettings>(reader.ReadToEnd());
                }
                catch (System.Exception e)
                {
                    logger.Write(LogEntrySeverity.Error, e, "Error reading '" + info.FullName + "'");
                    return null;
                }
            }
        }
    }
}
