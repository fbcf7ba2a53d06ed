/*
 * Roots registry-key subclasses in the current-user hive, passing that hive, true and the given
 * subpath to RegKey.
 */
using Microsoft.Win32;
using Tobii.GameHub.Core.Registry;

namespace Tobii.GameHub.Infrastructure.Registry
{
    internal abstract class CurrentUserRegistryKey : RegKey
    {
        protected CurrentUserRegistryKey(string path)
            : base(RegistryHive.CurrentUser, true, path)
        {
        }
    }
}
