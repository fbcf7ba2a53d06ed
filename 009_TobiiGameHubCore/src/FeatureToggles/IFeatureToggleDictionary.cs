/*
 * Maps a toggle key to its raw string, which FeatureToggle parses as a boolean.
 */
namespace Tobii.GameHub.Core.FeatureToggles
{
    public interface IFeatureToggleDictionary
    {
        string GetValueForKey(string key);
    }
}
