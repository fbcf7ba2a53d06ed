/*
 * DebugFeatureToggle subclass keyed by its own name, "LogMetricsToConsoleFeatureToggle", not by
 * "DebugFeatureToggle".
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class LogMetricsToConsoleFeatureToggle : DebugFeatureToggle
    {
        public LogMetricsToConsoleFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
