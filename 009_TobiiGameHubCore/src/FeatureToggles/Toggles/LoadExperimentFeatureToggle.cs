/*
 * Toggle keyed by "LoadExperimentFeatureToggle". It is enabled only when that value parses as
 * true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class LoadExperimentFeatureToggle : FeatureToggle
    {
        public LoadExperimentFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
