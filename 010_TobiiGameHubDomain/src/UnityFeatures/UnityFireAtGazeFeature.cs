/*
 * A fire-at-gaze feature under the UnityFireAtGaze id that exposes only the Enabled flag of the
 * plugin's FireAtGazeSettings block.
 */
using Tobii.GameHub.Next.Core.Model;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Domain.UnityFeatures
{
    public class UnityFireAtGazeFeature : UnityFeatureWithoutSettings<FireAtGazeSettings>
    {
        public UnityFireAtGazeFeature(GamePluginSettings settings) : base(FeatureId.UnityFireAtGaze.Value, settings)
        {
        }
    }
}
