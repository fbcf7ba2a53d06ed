/*
 * Serves as the branding entry point, handing out a new configuration object and a new UI object
 * on each call.
 */
namespace Tobii.EyeX.Branding.Maverick.Generic
{
    public class MaverickBranding : Framework.IBranding
    {
        public Framework.IBrandingConfiguration GetBrandingConfiguration()
        {
            return new MaverickBrandingConfiguration();
        }

        public Framework.IBrandingUi GetBrandingUi()
        {
            return new MaverickBrandingUi();
        }
    }
}
