/*
 * An aim-at-gaze feature under the UnityAimAtGaze id that exposes only the Enabled flag of the
 * plugin's AimAtGazeSettings block.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityAimAtGazeFeature : UnityFeatureWithoutSettings<AimAtGazeSettings>
    {
        public UnityAimAtGazeFeature(GamePluginSettings settings) : base(FeatureId.UnityAimAtGaze.Value, settings)
        {
        }
    }
}
