/*
 * A flashlight-at-gaze feature under the UnityFlashlightAtGaze id that exposes only the Enabled
 * flag of the plugin's FlashlightAtGazeSettings block.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityFlashlightAtGazeFeature : UnityFeatureWithoutSettings<FlashlightAtGazeSettings>
    {
        public UnityFlashlightAtGazeFeature(GamePluginSettings settings) : base(FeatureId.UnityFlashlightAtGaze.Value, settings)
        {
        }
    }
}
