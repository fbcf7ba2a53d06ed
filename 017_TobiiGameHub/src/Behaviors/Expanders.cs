/*
 * Defines the OnlyOneExpanded attached property. Setting it true on a Panel adds a
 * SingleExpandedExpanderBehavior to that panel's behaviors, and setting it false removes the first
 * such behavior found. On any element that is not a Panel the change is ignored.
 * GetOnlyOneExpanded and SetOnlyOneExpanded are the accessors that let XAML set the property.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Tobii.GameHub.Behaviors
{
    public static class Expanders
    {
        public static readonly DependencyProperty OnlyOneExpandedProperty =
            DependencyProperty.RegisterAttached(
                "OnlyOneExpanded",
                typeof(bool),
                typeof(Expanders),
                new PropertyMetadata(false, SingelExpanderChanged));

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting the same value again
        /// adds or removes nothing.
        /// </summary>
        private static void SingelExpanderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Panel panel)
            {
                if ((bool) e.NewValue)
                {
                    Interaction.GetBehaviors(panel).Add(new SingleExpandedExpanderBehavior());
                }
                else
                {
                    // The behavior is found by type, not by instance, and only the first match is
                    // removed.
                    var behavior = Interaction.GetBehaviors(panel).OfType<SingleExpandedExpanderBehavior>().FirstOrDefault();
                    if (behavior != null)
                    {
                        Interaction.GetBehaviors(panel).Remove(behavior);
                    }
                }
            }
        }

        public static bool GetOnlyOneExpanded(DependencyObject obj)
        {
            return (bool)obj.GetValue(OnlyOneExpandedProperty);
        }

        public static void SetOnlyOneExpanded(DependencyObject obj, bool value)
        {
            obj.SetValue(OnlyOneExpandedProperty, value);
        }
    }
}
