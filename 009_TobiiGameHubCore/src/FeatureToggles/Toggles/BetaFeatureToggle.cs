/*
 * Toggle read from the lookup under "BetaFeatureToggle" that also turns on for beta builds when a
 * version is supplied.
 */
namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    public class BetaFeatureToggle : FeatureToggle
    {
        private readonly IVersion _version;

        public BetaFeatureToggle(IFeatureToggleDictionary featureToggleLookup, IVersion version) : base(featureToggleLookup)
        {
            _version = version;
        }

        public BetaFeatureToggle(IFeatureToggleDictionary featureToggleLookup) : base(featureToggleLookup)
        {
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so with no version (second constructor) only the
        /// lookup value counts.
        /// </summary>
        public override bool Enabled => base.Enabled || _version != null && _version.IsBeta;
    }
}
