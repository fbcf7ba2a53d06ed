using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity
{
    /// <summary>
    /// The plugin settings, stored together with a version and the game executable they belong to.
    /// </summary>
    public interface IUnityGamePluginSettingsFile
    {
        string Version { get; set; }

        string GameExecutablePath { get; set; }

        GamePluginSettings Settings { get; set; }
    }
}
