using System;
using System.IO;
using Microsoft.Win32;
using Tobii.GameHub.Core.Registry;

namespace Tobii.GameHub.Infrastructure.Registry
{
    /// <summary>
    /// Where the eye-tracker configuration tool is installed (machine-wide "Path" value); not installed when absent.
    /// </summary>
    internal class TobiiConfigurationToolRegistryKey : ITobiiConfigurationToolRegistryKey
    {
        private const string KeyPath = "SOFTWARE\\SyraVio\\ConfigurationTool";

        /// <summary>
        /// Installed only when the value exists and names an existing file.
        /// </summary>
        public bool IsInstalled => Path != null && File.Exists(Path);

        public string Path
        {
            get
            {
                // Picks the view by OS bitness, so a 32-bit process still reads the 64-bit view on
                // a 64-bit system.
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                using (var key = baseKey.OpenSubKey(KeyPath))
                {
                    // A missing key, a missing value or a non-string value all give null.
                    return key?.GetValue("Path") as string;
                }
            }
        }
    }
}
