// Stand-in for the settings host's branding framework: what the host hands a branding when it initializes
// it (the plug-ins use none of its members).
namespace Tobii.EyeX.Branding.Framework
{
    public interface IBrandingContext
    {
    }
}
