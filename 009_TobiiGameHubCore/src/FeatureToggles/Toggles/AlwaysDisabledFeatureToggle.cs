namespace Tobii.GameHub.Core.FeatureToggles.Toggles
{
    /// <summary>
    /// Passes a null lookup, which is safe only because Enabled is overridden and never reads it.
    /// </summary>
    public class AlwaysDisabledFeatureToggle : FeatureToggle
    {
        /// <summary>
        /// This feature toggle is always disabled - regardless of version build.
        /// I.e. nobody can accidentally enable this feature toggle.
        /// </summary>
        public AlwaysDisabledFeatureToggle() : base(null)
        {
        }

        public override bool Enabled => false;
    }
}
