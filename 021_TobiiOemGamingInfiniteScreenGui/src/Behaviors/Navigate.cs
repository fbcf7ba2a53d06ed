using System.Windows;
using System.Windows.Media;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.Behaviors
{
    /// <summary>
    /// Lets a view ask for a navigation target: the nearest data context up the tree that can
    /// navigate gets the id.
    /// </summary>
    public static class Navigate
    {
        public static void SetTo(DependencyObject element, string navigationId)
        {
            for (var current = element; current != null; current = VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                if ((current as FrameworkElement)?.DataContext is INavigateTo navigateTo)
                {
                    navigateTo.NavigateTo(navigationId);
                    return;
                }
            }
        }
    }
}
