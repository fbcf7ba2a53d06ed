/*
 * Supplies the generic branding: a new configuration object on every call, and no branding user
 * interface.
 */
using Tobii.EyeX.Branding.Framework;

namespace Tobii.EyeX.Branding.Tobii.Generic
{
    public class TobiiBranding : IBranding
    {
        public IBrandingConfiguration GetBrandingConfiguration()
        {
            return new TobiiBrandingConfiguration();
        }

        public IBrandingUi GetBrandingUi()
        {
            // No branding UI is provided, so callers receive null.
            return null;
        }
    }
}
