/*
 * Toggle keyed by "InstallAllGamesFeatureToggle". It is enabled only when that value parses as
 * true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class InstallAllGamesFeatureToggle : FeatureToggle
    {
        public InstallAllGamesFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
