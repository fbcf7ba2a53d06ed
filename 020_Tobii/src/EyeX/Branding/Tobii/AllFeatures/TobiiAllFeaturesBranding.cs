namespace Tobii.EyeX.Branding.Tobii.AllFeatures
{
    using System.Collections.Generic;

    using global::Tobii.EyeX.Branding.Framework;

    /// <summary>
    ///     Tobii all features configuration for the branding API
    /// </summary>
    public class TobiiAllFeaturesBranding : IBranding
    {
        /// <inheritdoc/>
        public IBrandingConfiguration GetBrandingConfiguration()
        {
            return new TobiiAllFeaturesBrandingConfiguration();
        }

        /// <inheritdoc/>
        public IBrandingUi GetBrandingUi()
        {
            // No custom interface; callers receive null.
            return null;
        }
    }

    /// <summary>
    ///     Tobii all features configuration for the branding API
    /// </summary>
    internal class TobiiAllFeaturesBrandingConfiguration : IBrandingConfiguration
    {
        KeyValuePair<string, string>[] IBrandingConfiguration.GetSettingDefaults()
        {
            // Null means no default settings are supplied.
            return null;
        }

        /// <inheritdoc/>
        public BrandableFeature[] GetAvailableFeatures()
        {
            // Every value declared in BrandableFeature is listed as available, so features added
            // to the enum later become available without a change here.
            return (BrandableFeature[])System.Enum.GetValues(typeof(BrandableFeature));
        }

        /// <inheritdoc/>
        public BrandableFeature[] GetUnavailableFeatures()
        {
            // Null rather than an empty array; callers must accept null here.
            return null;
        }
    }
}
