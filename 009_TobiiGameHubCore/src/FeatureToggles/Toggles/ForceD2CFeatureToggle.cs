/*
 * Lookup-driven toggle keyed by "ForceD2CFeatureToggle". It is off unless the value parses as
 * true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class ForceD2CFeatureToggle : FeatureToggle
    {
        public ForceD2CFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
