using System;
using Microsoft.Win32;
using Tobii.GameHub.Domain.Exceptions;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.GameHub.Infrastructure.Registry
{
    /// <summary>
    /// An open registry key in the native view; writable opens create the key, read-only opens of a missing key throw.
    /// </summary>
    public abstract class RegKey : DisposableBase
    {
        protected RegistryKey RegistryKey { get; private set; }

        protected RegKey(RegistryHive registryHive, bool writable, string path)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(registryHive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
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
            RegistryKey?.Dispose();
        }
    }
}
