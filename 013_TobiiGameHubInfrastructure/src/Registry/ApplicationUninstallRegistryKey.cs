using System;
using System.Linq;
using Microsoft.Win32;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.Extensions;

namespace Tobii.GameHub.Infrastructure.Registry
{
    /// <summary>
    /// The uninstall entry (machine-wide in both views, then per user) whose DisplayName matches; null location when none does.
    /// </summary>
    internal class ApplicationUninstallRegistryKey : IApplicationUninstallRegistryKey
    {
        private const string UninstallPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        public ApplicationUninstallRegistryKey(string uninstallDisplayName)
        {
            // Order sets precedence: 64-bit machine view, then 32-bit, then current user. Select
            // is lazy, so later hives are not opened once one yields a location.
            InstallLocation = new[]
                {
                    (RegistryHive.LocalMachine, RegistryView.Registry64),
                    (RegistryHive.LocalMachine, RegistryView.Registry32),
                    (RegistryHive.CurrentUser, RegistryView.Default),
                }
                .Select(v => Find(v.Item1, v.Item2, uninstallDisplayName))
                .FirstOrDefault(location => location != null);
        }

        public string InstallLocation { get; }

        private static string Find(RegistryHive hive, RegistryView view, string displayName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var uninstall = baseKey.OpenSubKey(UninstallPath))
            {
                // A view without the Uninstall key yields nothing.
                if (uninstall == null)
                    return null;
                foreach (var name in uninstall.GetSafeSubKeyNames())
                {
                    using (var entry = uninstall.OpenSubKey(name))
                    {
                        // DisplayName is matched case-insensitively; a subkey that cannot be
                        // opened gives null and does not match.
                        if (string.Equals(entry?.GetStringValue("DisplayName"), displayName, StringComparison.OrdinalIgnoreCase))
                            return entry.GetStringValue("InstallLocation");
                    }
                }
            }

            return null;
        }
    }
}
