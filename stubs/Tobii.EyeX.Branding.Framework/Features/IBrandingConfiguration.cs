// Stand-in for the settings host's branding framework (the shape with setting-default pairs and feature lists):
// the settings and features a branding sets.
using System.Collections.Generic;

namespace Tobii.EyeX.Branding.Framework
{
    public interface IBrandingConfiguration
    {
        KeyValuePair<string, string>[] GetSettingDefaults();

        BrandableFeature[] GetAvailableFeatures();

        BrandableFeature[] GetUnavailableFeatures();
    }
}
