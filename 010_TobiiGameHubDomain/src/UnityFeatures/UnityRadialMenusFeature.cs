/*
 * A radial-menus feature under the UnityRadialMenu id that exposes only the Enabled flag of the
 * plugin's RadialMenusSettings block.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityRadialMenusFeature : UnityFeatureWithoutSettings<RadialMenusSettings>
    {
        public UnityRadialMenusFeature(GamePluginSettings settings) : base(FeatureId.UnityRadialMenu.Value, settings)
        {
        }
    }
}
