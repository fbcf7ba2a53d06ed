/*
 * DebugFeatureToggle subclass, looked up under its own name, "Show123AllGamesFeatureToggle".
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class Show123AllGamesFeatureToggle : DebugFeatureToggle
    {
        public Show123AllGamesFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
