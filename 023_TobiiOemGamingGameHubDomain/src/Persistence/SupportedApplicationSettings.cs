/*
 * Current on-disk settings for one game; SettingsPersistence deserializes files straight into this
 * shape when their stored Version is at least 0.6.0.0.
 */
using System;
using System.Collections.Generic;

namespace Tobii.Oem.Gaming.GameHub.Domain.Persistence
{
    public class SupportedApplicationSettings
    {
        public static readonly Version LowestCompatibleVersion = System.Version.Parse("0.6.0.0");

        public string Version { get; set; }

        public string GameExecutablePath { get; set; }

        public IEnumerable<FeaturePersistentModel> Features { get; set; }

        public bool Enabled { get; set; }
    }
}
