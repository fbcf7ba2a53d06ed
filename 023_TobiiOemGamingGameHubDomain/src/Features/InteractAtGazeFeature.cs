/*
 * Exposes interact at gaze as an on/off feature kept in the plugin settings'
 * InteractAtGazeSettings entry.
 */
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class InteractAtGazeFeature : UnityFeatureWithoutSettings<InteractAtGazeSettings>
    {
        public InteractAtGazeFeature(GamePluginSettings settings) : base("Interact at gaze", settings)
        {
        }
    }
}
