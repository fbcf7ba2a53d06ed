/*
 * Reads a game's identifier, display name, web page and an untyped settings list from a
 * gamehub.json file in a given directory. It returns null instead of throwing when the file is
 * absent or its content cannot be deserialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity.Settings
{
    public class GameInfoSettings
    {
        public string Identifier { get; set; }
        public string DisplayName { get; set; }
        public string WebPage { get; set; }
        public ICollection<object> Settings { get; set; }

        public static GameInfoSettings Load(DirectoryInfo dir)
        {
            // Only the top directory is searched, so a gamehub.json in a subfolder is not found.
            FileInfo gameInfoFile = dir.GetFiles("gamehub.json", SearchOption.TopDirectoryOnly).FirstOrDefault();

            if (gameInfoFile == null)
            {
                return null;
            }

            GameInfoSettings gameInfoSettings;

            using (var reader = new StreamReader(gameInfoFile.OpenRead()))
            {
                // ReadToEnd is inside the try, so read errors and malformed JSON alike are logged
                // and give null. Opening the file happens before the try and is not caught here.
                try
                {
                    gameInfoSettings =
                        (GameInfoSettings)JsonConvert.DeserializeObject(reader.ReadToEnd(), typeof(GameInfoSettings));
                }
                catch (Exception ex)
                {
                    new GameConfiguration().LogWarning(string.Format("Error reading '{0}'\r\n{1}", gameInfoFile.FullName, ex));
                    return null;
                }
            }

            return gameInfoSettings;
        }
    }
}
