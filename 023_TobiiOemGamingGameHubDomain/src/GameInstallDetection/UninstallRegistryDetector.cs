/*
 * Lists installed programs from the machine-wide Windows uninstall registry key, reading both the
 * 32-bit and 64-bit registry views on a thread-pool task. Each subkey with both a DisplayName and
 * an InstallLocation becomes a name/path entry, and the others are skipped.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Threading.Tasks;
using Tobii.Oem.Gaming.Common.Extensions;

namespace Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection
{
    public class UninstallRegistryDetector : IApplicationInstallationDetector
    {
        private const string WindowsUninstallRegistryKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string InstallLocationValueName = "InstallLocation";
        private const string DisplayNameValueName = "DisplayName";

        /// <summary>
        /// Always true; a missing uninstall key yields an empty list instead of a failure.
        /// </summary>
        public bool CanRun { get; } = true;

        public Task<ICollection<IInstalledApplicationInformation>> FindApplicationsAsync()
        {
            return Task.Run<ICollection<IInstalledApplicationInformation>>(() =>
            {
                var list = new List<IInstalledApplicationInformation>();
                // 32-bit entries go in first, then 64-bit ones. The same program can appear in
                // both views, and the repository keeps only the first entry per normalized name.
                PopulateListFromRegistry(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                                                    .OpenSubKey(WindowsUninstallRegistryKeyPath),
                                         list);
                PopulateListFromRegistry(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                                                    .OpenSubKey(WindowsUninstallRegistryKeyPath),
                                         list);

                return list;
            });
        }

        /// <summary>
        /// Immutable holder for a display name and install location as read from the registry.
        /// </summary>
        private class InstalledApplicationInfo : IInstalledApplicationInformation
        {
            public InstalledApplicationInfo(string name, string path)
            {
                Name = name;
                InstallPath = path;
            }

            public string Name { get; }

            public string InstallPath { get; }
        }

        private static void PopulateListFromRegistry(RegistryKey uninstallRegistryKey,
                                                     List<IInstalledApplicationInformation> list)
        {
            // OpenSubKey returns null when the key is absent, and this guard turns that into no
            // entries.
            if (uninstallRegistryKey == null)
                return;

            foreach (var subKeyName in uninstallRegistryKey.GetSafeSubKeyNames())
            {
                // Each application subkey is disposed after reading, and a subkey that cannot be
                // opened is skipped.
                using (var appKey = uninstallRegistryKey.OpenSubKey(subKeyName))
                {
                    if (appKey == null)
                        continue;

                    var displayName  = appKey.GetStringValue(DisplayNameValueName);
                    var installPath = appKey.GetStringValue(InstallLocationValueName);
                    // An entry needs both values, because the repository keys on the name and
                    // checks that the path exists.
                    if (string.IsNullOrEmpty(displayName) || string.IsNullOrEmpty(installPath))
                    {
                        continue;
                    }

                    list.Add(new InstalledApplicationInfo(displayName, installPath));
                }
            }
        }
    }
}
