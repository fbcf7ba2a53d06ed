/*
 * Toggle keyed by its class name, "ForceHorizonFeatureToggle". A missing or unparseable value
 * means off.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class ForceHorizonFeatureToggle : FeatureToggle
    {
        public ForceHorizonFeatureToggle(IFeatureToggleDictionary featureToggleDictionary) : base(featureToggleDictionary)
        {
        }
    }
}
