/*
 * Toggle keyed by "UseStagingDiscoveryFeatureToggle". It is enabled only when that value parses as
 * true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class UseStagingDiscoveryFeatureToggle : FeatureToggle
    {
        public UseStagingDiscoveryFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
