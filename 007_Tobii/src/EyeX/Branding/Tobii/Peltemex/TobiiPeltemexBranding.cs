/*
 * Gives each caller a new configuration object on every call, and null instead of a branding UI.
 */
using Tobii.EyeX.Branding.Framework;

namespace Tobii.EyeX.Branding.Tobii.Peltemex
{
    public class TobiiPeltemexBranding : IBranding
    {
        public IBrandingConfiguration GetBrandingConfiguration()
        {
            return new TobiiPeltemexBrandingConfiguration();
        }

        public IBrandingUi GetBrandingUi()
        {
            return null;
        }
    }
}
