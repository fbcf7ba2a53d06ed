/*
 * Exposes clean UI as an on/off feature stored in the plugin settings' CleanUiSettings entry.
 */
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class CleanUiFeature : UnityFeatureWithoutSettings<CleanUiSettings>
    {
        public CleanUiFeature(GamePluginSettings settings) : base("Clean UI", settings)
        {
        }
    }
}
