/*
 * Exposes aim at gaze as an on/off feature stored in the shared plugin settings' AimAtGazeSettings
 * entry.
 */
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class AimAtGazeFeature : UnityFeatureWithoutSettings<AimAtGazeSettings>
    {
        public AimAtGazeFeature(GamePluginSettings settings) : base("Aim at gaze", settings)
        {
        }
    }
}
