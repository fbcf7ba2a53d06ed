/*
 * Base for wrappers that own one registry key. The constructor opens the hive in the 64-bit view
 * on 64-bit Windows and in the 32-bit view otherwise. It then creates-or-opens the path for
 * read/write, or opens it read-only, and throws RegistryKeyNotFoundException when no key comes
 * back.
 */
using System;
using Microsoft.Win32;
using Tobii.Oem.Gaming.Common.Extensions;

namespace Tobii.Oem.Gaming.Common.Registry
{
	public abstract class RegKey : DisposableBase
	{
		protected RegistryKey RegistryKey { get; private set; }

		protected RegKey(RegistryHive registryHive, bool writable, string path)
		{
			// The base key is disposed right away, while the opened subkey keeps its own handle
			// until disposal.
			using (var baseKey = Environment.Is64BitOperatingSystem ? RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry64) : RegistryKey.OpenBaseKey(registryHive, RegistryView.Registry32))
			{
				RegistryKey = writable ? baseKey.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree) : baseKey.OpenSubKey(path);

				if (RegistryKey.IsNull())
				{
					throw new RegistryKeyNotFoundException(path);
				}
			}
		}

		protected override void DisposeManagedResources()
		{
			base.DisposeManagedResources();
			if (RegistryKey.IsNotNull())
			{
				RegistryKey.Dispose();
			}
		}
	}
}
