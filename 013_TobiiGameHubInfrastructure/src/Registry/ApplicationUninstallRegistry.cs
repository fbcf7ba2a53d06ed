/*
 * Hands out an uninstall-registry key object for a given uninstall display name, building a new
 * one on every call.
 */
using Tobii.GameHub.Core.Registry;

namespace Tobii.GameHub.Infrastructure.Registry
{
    internal class ApplicationUninstallRegistry : IApplicationUninstallRegistry
    {
        public IApplicationUninstallRegistryKey GetKeyForDisplayName(string uninstallDisplayName)
        {
            return new ApplicationUninstallRegistryKey(uninstallDisplayName);
        }
    }
}
