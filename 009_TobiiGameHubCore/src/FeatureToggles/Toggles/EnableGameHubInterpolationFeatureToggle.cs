/*
 * Toggle keyed by its class name, "EnableGameHubInterpolationFeatureToggle". It is off unless the
 * value parses as true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class EnableGameHubInterpolationFeatureToggle : FeatureToggle
    {
        public EnableGameHubInterpolationFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
