/*
 * Reports which brandable features this branding offers, including the None entry; it supplies
 * neither setting defaults nor a list of unavailable features.
 */
namespace Tobii.EyeX.Branding.Maverick.Generic
{
    using System.Collections.Generic;
    using Tobii.EyeX.Branding.Framework;

    internal class MaverickBrandingConfiguration : IBrandingConfiguration
    {
        KeyValuePair<string, string>[] IBrandingConfiguration.GetSettingDefaults()
        {
            // Returns null rather than an empty array, so consumers must handle null here and in
            // GetUnavailableFeatures.
            return null;
        }

        public BrandableFeature[] GetAvailableFeatures()
        {
            return new[]
            {
                BrandableFeature.None,
                BrandableFeature.SnapToWindowCenter,
                BrandableFeature.SnapToControlCenter
            };
        }

        public BrandableFeature[] GetUnavailableFeatures()
        {
            return null;
        }
    }
}
