/*
 * Base for keys under HKEY_LOCAL_MACHINE, opened read-only; a missing path throws.
 */
using Microsoft.Win32;

namespace Tobii.Oem.Gaming.Common.Registry
{
	public abstract class LocalMachineRegistryKey : RegKey
	{
		protected LocalMachineRegistryKey(string path)
			: base(RegistryHive.LocalMachine, false, path)
		{ }
	}
}
