using System;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection
{
    /// <summary>
    /// Reports whether the Steam root key exists under HKLM and, if so, the path stored in it.
    /// Values are read once in the constructor and never refreshed.
    /// </summary>
    public class SteamRegistryKey
    {
        // This is a hard-coded path. Every Steam install will have the same key path. 
        private const string RootKeyPath = "SOFTWARE\\Valve\\Steam";
        private const string InstallPathValueName = "InstallPath";

        public SteamRegistryKey()
        {
            using (var rootKey = RootKey)
            {
                if (rootKey != null)
                {
                    IsPresent = true;

                    // The value is checked for by name first, so a key without it leaves
                    // InstallPath null while IsPresent is still true.
                    InstallPath = rootKey.GetValueNames().Contains(InstallPathValueName)
                        ? Convert.ToString(rootKey.GetValue(InstallPathValueName), CultureInfo.InvariantCulture)
                        : null;
                }
            }
        }

        public bool IsPresent { get; private set; }

        public string InstallPath { get; private set; }

        private RegistryKey RootKey
        {
            get
            {
                // I could check for the existence of Valve's registry key existance scanning in 32-bit, but if the key is there in 64-bit, we don't want to miss it.
                return OpenRootKey(RegistryView.Registry32) ?? OpenRootKey(RegistryView.Registry64);
            }
        }

        private RegistryKey OpenRootKey(RegistryView registryView)
        {
            // The base key handle is not disposed here; only the returned subkey is disposed by
            // the caller's using block.
            var hklmView = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);
            return hklmView.OpenSubKey(RootKeyPath);
        }
    }
}
