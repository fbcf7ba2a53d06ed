/*
 * Toggle keyed by "StatisticsViewerFeatureToggle". It is enabled only when that value parses as
 * true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class StatisticsViewerFeatureToggle : FeatureToggle
    {
        public StatisticsViewerFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
