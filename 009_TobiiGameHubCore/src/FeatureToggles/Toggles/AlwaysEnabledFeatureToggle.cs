namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    /// <summary>
    /// Passes a null lookup, which is safe only because Enabled is overridden and never reads it.
    /// </summary>
    public class AlwaysEnabledFeatureToggle : FeatureToggle
    {
        /// <summary>
        /// This feature toggle is always enabled - regardless of version build.
        /// I.e. nobody can accidentally disable this feature toggle.
        /// </summary>
        public AlwaysEnabledFeatureToggle() : base(null)
        {
        }

        public override bool Enabled => true;
    }
}
