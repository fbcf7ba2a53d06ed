/*
 * A gaze-aware feature under the UnityGazeAware id that exposes only the Enabled flag of the
 * plugin's GazeAwareSettings block.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityGazeAwareFeature : UnityFeatureWithoutSettings<GazeAwareSettings>
    {
        public UnityGazeAwareFeature(GamePluginSettings settings) : base(FeatureId.UnityGazeAware.Value, settings)
        {
        }
    }
}
