/*
 * DebugFeatureToggle subclass, looked up under its own name, "ShowToolsFeatureToggle".
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class ShowToolsFeatureToggle : DebugFeatureToggle
    {
        public ShowToolsFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
