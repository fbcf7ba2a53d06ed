/*
 * Toggle keyed by "UseMetricFeatureToggle". It is enabled only when that value parses as true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class UseMetricFeatureToggle : FeatureToggle
    {
        public UseMetricFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
