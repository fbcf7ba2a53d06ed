/*
 * A clean-UI feature under the UnityCleanUi id that exposes only the Enabled flag of the plugin's
 * CleanUiSettings block.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityCleanUiFeature : UnityFeatureWithoutSettings<CleanUiSettings>
    {
        public UnityCleanUiFeature(GamePluginSettings settings) : base(FeatureId.UnityCleanUi.Value, settings)
        {
        }
    }
}
