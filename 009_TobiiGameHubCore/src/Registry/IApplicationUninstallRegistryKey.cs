/*
 * Uninstall entry exposing only the application's install location string.
 */
namespace Tobii.GameHub.Core.Registry
{
    public interface IApplicationUninstallRegistryKey
    {
        string InstallLocation { get; }
    }
}
