// Stand-in for the settings host's branding framework (the shape with Initialize and settings modules):
// the skin a branding gives the host's windows.
using System.Collections.Generic;
using System.Windows;

namespace Tobii.EyeX.Branding.Framework
{
    public interface IBrandingUi
    {
        void Initialize(IBrandingContext context);

        IList<ResourceDictionary> GetSkinResourceDictionaries();
    }
}
