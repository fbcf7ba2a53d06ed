// Stand-in for the settings host's branding framework: the features a branding can offer or withhold
// (only those the plug-ins name).
namespace Tobii.EyeX.Branding.Framework
{
    public enum BrandableFeature
    {
        None,
        SnapToWindowCenter,
        SnapToControlCenter
    }
}
