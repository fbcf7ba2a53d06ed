/*
 * Toggle keyed by its class name, "ShowCalibrationToolsFeatureToggle". It is off unless the value
 * parses as true.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class ShowCalibrationToolsFeatureToggle : FeatureToggle
    {
        public ShowCalibrationToolsFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }
    }
}
