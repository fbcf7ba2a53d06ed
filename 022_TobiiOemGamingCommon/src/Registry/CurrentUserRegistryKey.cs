/*
 * Base for keys under HKEY_CURRENT_USER, opened writable and created if absent.
 */
using Microsoft.Win32;

namespace Tobii.Oem.Gaming.Common.Registry
{
	public abstract class CurrentUserRegistryKey : RegKey
	{
		protected CurrentUserRegistryKey(string path)
			: base(RegistryHive.CurrentUser, true, path)
		{ }
	}
}
