/*
 * Toggle read from the lookup under its class name, "AlphaFeatureToggle".
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class AlphaFeatureToggle : FeatureToggle
    {
        public AlphaFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
