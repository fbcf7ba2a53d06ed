/*
 * Overrides Enabled with the base result. Subclasses still key by their own type name, not
 * "DebugFeatureToggle".
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class DebugFeatureToggle : FeatureToggle
    {
        public DebugFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }

        public override bool Enabled => base.Enabled;
    }
}
