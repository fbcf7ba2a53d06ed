/*
 * Exposes radial menus as an on/off feature stored in the plugin settings' RadialMenusSettings
 * entry.
 */
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class RadialMenusFeature : UnityFeatureWithoutSettings<RadialMenusSettings>
    {
        public RadialMenusFeature(GamePluginSettings settings) : base("Radial menus", settings)
        {
        }
    }
}
