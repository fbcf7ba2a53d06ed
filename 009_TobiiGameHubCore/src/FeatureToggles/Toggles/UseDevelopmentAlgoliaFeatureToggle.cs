/*
 * Toggle keyed by its class name, "UseDevelopmentAlgoliaFeatureToggle". It is off unless the value
 * parses as true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class UseDevelopmentAlgoliaFeatureToggle : FeatureToggle
    {
        public UseDevelopmentAlgoliaFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
