// Stand-in for the settings host's branding framework (the shape with setting-default pairs and feature lists):
// the skin a branding gives the host's windows.
using System.Collections.Generic;
using System.Windows;

namespace Tobii.EyeX.Branding.Framework
{
    public interface IBrandingUi
    {
        IReadOnlyList<ResourceDictionary> GetSkinResourceDictionaries();
    }
}
