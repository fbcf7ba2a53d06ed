/*
 * Toggle keyed by its class name, "ForceEyeXFeatureToggle". A missing or unparseable value means
 * off.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class ForceEyeXFeatureToggle : FeatureToggle
    {
        public ForceEyeXFeatureToggle(IFeatureToggleDictionary featureToggleDictionary) : base(featureToggleDictionary)
        {
        }
    }
}
