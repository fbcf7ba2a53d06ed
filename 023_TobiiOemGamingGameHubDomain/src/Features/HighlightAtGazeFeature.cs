/*
 * Exposes highlight at gaze as an on/off feature kept in the plugin settings'
 * HighlightAtGazeSettings entry.
 */
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Domain.Features
{
    public class HighlightAtGazeFeature : UnityFeatureWithoutSettings<HighlightAtGazeSettings>
    {
        public HighlightAtGazeFeature(GamePluginSettings settings) : base("Highlight at gaze", settings)
        {
        }
    }
}
