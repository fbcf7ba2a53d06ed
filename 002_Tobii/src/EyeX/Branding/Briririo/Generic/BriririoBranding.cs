/*
 * Gives out the branding entry point: each request for configuration gets a new configuration
 * object, and no branding UI is offered.
 */
namespace Tobii.EyeX.Branding.Briririo.Generic
{
    public class BriririoBranding : Tobii.EyeX.Branding.Framework.IBranding
    {
        public Tobii.EyeX.Branding.Framework.IBrandingConfiguration GetBrandingConfiguration()
        {
            return new BriririoBrandingConfiguration();
        }

        public Tobii.EyeX.Branding.Framework.IBrandingUi GetBrandingUi()
        {
            // Callers get null here, so they must cope with having no branding UI.
            return null;
        }
    }
}
