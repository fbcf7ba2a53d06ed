/*
 * Stops a disabled ancestor from forcing this control's IsEnabled to false by replacing the
 * coercion with one that returns the value unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.CustomControls
{
    public class ResetIsEnabled : ContentControl
    {
        static ResetIsEnabled()
        {
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(ResetIsEnabled),
                new UIPropertyMetadata(true, (sender, e) => { }, (sender, x) => x));
        }
    }
}
