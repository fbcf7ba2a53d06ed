/*
 * Lists applications registered under the Windows uninstall key of HKEY_LOCAL_MACHINE, reading
 * both the 32-bit and 64-bit registry views on a thread-pool thread. Subkeys with a display name
 * become entries keyed by that name, so the same name from several subkeys or from both views ends
 * up as one entry holding every non-empty install location.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tobii.GameHub.Domain.Extensions;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public class UninstallRegistryDetector : IGameInstallationDetector
    {
        private const string WindowsUninstallRegistryKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string InstallLocationValueName = "InstallLocation";
        private const string DisplayNameValueName = "DisplayName";

        public Task<ICollection<IInstalledApplicationInformation>> FindApplicationsAsync() => Task.Run<ICollection<IInstalledApplicationInformation>>(() =>
        {
            var games = new Dictionary<string, IInstalledApplicationInformation>();

            // Results from both views accumulate into the same dictionary, so the order of the two
            // reads only affects the order of paths within an entry.
            var localMachineX86 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            var neutralSubKeyX86 = localMachineX86.OpenSubKey(WindowsUninstallRegistryKeyPath);
            PopulateListFromRegistry(neutralSubKeyX86, games);

            var localMachineX64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var neutralSubKeyX64 = localMachineX64.OpenSubKey(WindowsUninstallRegistryKeyPath);
            PopulateListFromRegistry(neutralSubKeyX64, games);

            return games.Values.ToList();
        });

        private static void PopulateListFromRegistry(RegistryKey uninstallRegistryKey, Dictionary<string, IInstalledApplicationInformation> dict)
        {
            // The uninstall key may be absent from a view; OpenSubKey then returned null and
            // nothing is added.
            if (uninstallRegistryKey == null)
            {
                return;
            }

            var subKeyNames = uninstallRegistryKey.GetSafeSubKeyNames();
            foreach (var subKeyName in subKeyNames)
            {
                using var subKey = uninstallRegistryKey.OpenSubKey(subKeyName);
                if (subKey == null)
                {
                    continue;
                }

                string displayName = subKey.GetStringValue(DisplayNameValueName);
                string installLocation = subKey.GetStringValue(InstallLocationValueName);

                // Entries without a display name are skipped; entries without an install location
                // are still kept with an empty path list.
                if (string.IsNullOrEmpty(displayName))
                {
                    continue;
                }

                if (!dict.ContainsKey(displayName))
                {
                    var info = new InstalledGameInfo(displayName);
                    dict.Add(displayName, info);
                }

                if (!string.IsNullOrEmpty(installLocation))
                {
                    dict[displayName].InstallPath.Add(installLocation);
                }
            }
        }

        /// <summary>
        /// Shadows the namespace-level InstalledGameInfo inside this class, so the entries created
        /// above are of this private type.
        /// </summary>
        private class InstalledGameInfo : IInstalledApplicationInformation
        {
            public InstalledGameInfo(string name)
            {
                Name = name;
                InstallPath = new List<string>();
            }

            public string Name { get; }
            public List<string> InstallPath { get; }
        }
    }
}
