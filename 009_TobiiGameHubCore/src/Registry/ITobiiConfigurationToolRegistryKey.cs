/*
 * Reports whether the configuration tool is installed, and its path.
 */
namespace Tobii.GameHub.Core.Registry
{
    public interface ITobiiConfigurationToolRegistryKey
    {
        bool IsInstalled { get; }
        string Path { get; }
    }
}
