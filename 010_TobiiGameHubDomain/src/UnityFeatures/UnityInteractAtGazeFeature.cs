/*
 * An interact-at-gaze feature under the UnityInteractAtGaze id that exposes only the Enabled flag
 * of the plugin's InteractAtGazeSettings block.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityInteractAtGazeFeature : UnityFeatureWithoutSettings<InteractAtGazeSettings>
    {
        public UnityInteractAtGazeFeature(GamePluginSettings settings) : base(FeatureId.UnityInteractAtGaze.Value, settings)
        {
        }
    }
}
