/*
 * Exposes keyboard light as an on/off feature, shown as "Light effects" and stored in
 * KeyboardLightSettings.
 */
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class KeyboardLightFeature : UnityFeatureWithoutSettings<KeyboardLightSettings>
    {
        public KeyboardLightFeature(GamePluginSettings settings) : base("Light effects", settings)
        {
        }
    }
}
