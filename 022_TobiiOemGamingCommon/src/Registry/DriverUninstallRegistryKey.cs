/*
 * Finds an installed program's folder among the machine's uninstall registry entries, doing so
 * once in the constructor. The search walks the subkey names and opens each entry read-only. It
 * stops at the first entry whose DisplayName begins with the given text, ignoring case.
 */
using System;
using System.Linq;
using System.Globalization;
using Microsoft.Win32;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common.Extensions;

namespace Tobii.Oem.Gaming.Common.Registry
{
	public class DriverUninstallRegistryKey : LocalMachineRegistryKey
	{
		private const string WindowsUninstallRegistryKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		private const string InstallLocationValueName = "InstallLocation";
		private const string DisplayNameValueName = "DisplayName";

		public string InstallLocation { get; private set; }

		public DriverUninstallRegistryKey(string uninstallRegistryKeyDisplayName)
			: base(WindowsUninstallRegistryKeyPath)
		{
			InstallLocation = FindInstallLocation(uninstallRegistryKeyDisplayName);
		}

		private string FindInstallLocation(string uninstallRegistryKeyDisplayName)
		{
			if (RegistryKey.IsNotNull())
			{
				foreach (var uninstallRegistryKeyName in RegistryKey.GetSafeSubKeyNames())
				{
					using (var driverUninstallKey = RegistryKey.OpenSubKey(uninstallRegistryKeyName))
					{
						// Convert.ToString turns a missing DisplayName into an empty string, so
						// such entries do not match a non-empty prefix.
						if (driverUninstallKey.IsNotNull() && Convert.ToString(driverUninstallKey.GetValue(DisplayNameValueName), CultureInfo.InvariantCulture).StartsWith(uninstallRegistryKeyDisplayName, StringComparison.OrdinalIgnoreCase))
						{
							// The first matching entry decides the result: its InstallLocation as
							// a string, or null when it has no such value. Later entries are never
							// checked.
							return driverUninstallKey.IsNotNull() && driverUninstallKey.GetValueNames().Contains(InstallLocationValueName) ? Convert.ToString(driverUninstallKey.GetValue(InstallLocationValueName), CultureInfo.InvariantCulture) : null;
						}
					}
				}
			}
			// Also null when the uninstall key is unavailable or no entry matches.
			return null;
		}
	}
}
