/*
 * Answers each branding configuration query with null, for setting defaults, available features
 * and unavailable features alike. This configuration therefore supplies no defaults and names no
 * features either way.
 */
using System.Collections.Generic;
using Tobii.EyeX.Branding.Framework;

namespace Tobii.EyeX.Branding.Briririo.Generic
{
    internal class BriririoBrandingConfiguration : Tobii.EyeX.Branding.Framework.IBrandingConfiguration
    {
        public System.Collections.Generic.KeyValuePair<string, string>[] GetSettingDefaults()
        {
            return null;
        }

        public BrandableFeature[] GetAvailableFeatures()
        {
            return null;
        }

        public BrandableFeature[] GetUnavailableFeatures()
        {
            return null;
        }
    }
}
