/*
 * Reports the text flow direction for a named culture and whether the OS language reads right to
 * left.
 */
using System.Windows;

namespace Tobii.Branding.Utils
{
    public interface ICultureHelper
    {
        FlowDirection GetTextFlowDirectionForCulture(string cultureName);

        bool IsOslanguageRightToLeft();
    }
}
