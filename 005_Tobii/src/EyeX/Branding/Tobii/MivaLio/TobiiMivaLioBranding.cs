/*
 * Supplies a branding whose configuration is a new settings-defaults object on each call, and null
 * for the UI.
 */
using Tobii.EyeX.Branding.Framework;

namespace Tobii.EyeX.Branding.Tobii.MivaLio
{
    public class TobiiMivaLioBranding : IBranding
    {
        public IBrandingConfiguration GetBrandingConfiguration()
        {
            return new TobiiMivaLioBrandingConfiguration();
        }

        public IBrandingUi GetBrandingUi()
        {
            return null;
        }
    }
}
