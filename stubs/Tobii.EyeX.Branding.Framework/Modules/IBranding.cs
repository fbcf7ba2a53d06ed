// Stand-in for the settings host's branding framework (the shape with Initialize and settings modules):
// what a branding plug-in hands to the host.
namespace Tobii.EyeX.Branding.Framework
{
    public interface IBranding
    {
        IBrandingConfiguration GetBrandingConfiguration();

        IBrandingUi GetBrandingUi();
    }
}
