/*
 * Toggle keyed by its class name, "ForceEyeTrackerFeatureToggle". A missing or unparseable value
 * means off.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class ForceEyeTrackerFeatureToggle : FeatureToggle
    {
        public ForceEyeTrackerFeatureToggle(IFeatureToggleDictionary featureToggleDictionary) : base(featureToggleDictionary)
        {
        }
    }
}
