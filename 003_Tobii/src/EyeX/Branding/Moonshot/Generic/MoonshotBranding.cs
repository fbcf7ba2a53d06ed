namespace Tobii.EyeX.Branding.Moonshot.Generic
{
    using Tobii.EyeX.Branding.Framework;

    /// <summary>
    /// Represents a concrete branding.
    /// </summary>
    public class MoonshotBranding : IBranding
    {
        /// <summary>
        /// Gets the branding configuration.
        /// </summary>
        /// <returns>The branding configuration.</returns>
        public IBrandingConfiguration GetBrandingConfiguration()
        {
            // A new configuration instance is returned on every call; nothing is cached.
            return new MoonshotBrandingConfiguration();
        }

        /// <summary>
        /// Gets the branding user interface.
        /// </summary>
        /// <returns>The branding user interface.</returns>
        public IBrandingUi GetBrandingUi()
        {
            // Likewise a fresh UI instance per call.
            return new MoonshotBrandingUi();
        }
    }
}
