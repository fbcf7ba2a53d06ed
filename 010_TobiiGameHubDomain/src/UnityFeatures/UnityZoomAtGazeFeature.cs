/*
 * A zoom-at-gaze feature under the UnityZoomAtGaze id that exposes only the Enabled flag of the
 * plugin's ZoomAtGazeSettings block.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityZoomAtGazeFeature : UnityFeatureWithoutSettings<ZoomAtGazeSettings>
    {
        public UnityZoomAtGazeFeature(GamePluginSettings settings) : base(FeatureId.UnityZoomAtGaze.Value, settings)
        {
        }
    }
}
