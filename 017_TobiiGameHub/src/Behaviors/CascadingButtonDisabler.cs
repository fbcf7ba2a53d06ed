using System.Windows;
using System.Windows.Controls.Primitives;

namespace Tobii.GameHub.Behaviors
{
    // This class ensures that the IsEnabled property of the
    // containing element will affect all buttons inside.
    //
    // It uses the Inherits flag, which takes care
    // of forwarding the inherited property changed event
    // to buttons so that they can refresh themselves.

    public static class CascadingButtonDisabler
    {
        public static readonly DependencyProperty DisabelChildrenProperty =
            DependencyProperty.RegisterAttached("DisabelChildren", typeof(bool),
                typeof(CascadingButtonDisabler),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits,
                    DisablerChanged));

        public static bool GetDisabelChildren(DependencyObject obj)
        {
            return (bool) obj.GetValue(DisabelChildrenProperty);
        }

        public static void SetDisabelChildren(DependencyObject obj, bool value)
        {
            obj.SetValue(DisabelChildrenProperty, value);
        }

        /// <summary>
        /// Runs for each element the inherited value reaches; elements that are not buttons ignore
        /// it, and buttons marked with IgnoreCascadingDisabler keep their own IsEnabled.
        /// </summary>
        static void DisablerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as ButtonBase;
            if (button != null && !GetIgnoreCascadingDisabler(button))
                button.IsEnabled = (bool) e.NewValue;
        }

        /// <summary>
        /// Also inherits, so marking a container excludes all buttons inside it from the cascading
        /// disabler.
        /// </summary>
        public static readonly DependencyProperty IgnoreCascadingDisablerProperty =
            DependencyProperty.RegisterAttached("IgnoreCascadingDisabler", typeof(bool),
                typeof(CascadingButtonDisabler),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIgnoreCascadingDisabler(DependencyObject obj)
        {
            // Null yields false, meaning the button is not excluded.
            if (obj == null)
            {
                return false;
            }

            return (bool) obj.GetValue(IgnoreCascadingDisablerProperty);
        }

        public static void SetIgnoreCascadingDisabler(DependencyObject obj, bool value)
        {
            obj.SetValue(IgnoreCascadingDisablerProperty, value);
        }
    }
}
