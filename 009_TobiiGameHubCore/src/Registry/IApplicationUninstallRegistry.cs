/*
 * Finds an application's uninstall entry by its display name.
 */
namespace Tobii.GameHub.Core.Registry
{
    public interface IApplicationUninstallRegistry
    {
        IApplicationUninstallRegistryKey GetKeyForDisplayName(string uninstallDisplayName);
    }
}
