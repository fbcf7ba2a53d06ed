/*
 * Exposes fire at gaze as an on/off feature stored in the plugin settings' FireAtGazeSettings
 * entry.
 */
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class FireAtGazeFeature : UnityFeatureWithoutSettings<FireAtGazeSettings>
    {
        public FireAtGazeFeature(GamePluginSettings settings) : base("Fire at gaze", settings)
        {
        }
    }
}
