/*
 * Shows or collapses a FrameworkElement according to a feature toggle resolved from the IoC
 * container by type. Both attached properties share one change handler, so setting either one
 * re-evaluates visibility from both current values.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Caliburn.Micro;
using Tobii.GameHub.Core.FeatureToggles;

namespace Tobii.GameHub.Behaviors
{
    public static class Feature
    {
        public static readonly DependencyProperty ToggleProperty =
            DependencyProperty.RegisterAttached("Toggle", typeof(Type), typeof(Feature),
                new PropertyMetadata(null, TogglePropertyChanged));

        public static readonly DependencyProperty IsInvertedProperty =
            DependencyProperty.RegisterAttached("IsInverted", typeof(bool), typeof(Feature),
                new PropertyMetadata(false, TogglePropertyChanged));

        public static Type GetToggle(DependencyObject obj)
        {
            return (Type) obj.GetValue(ToggleProperty);
        }

        public static void SetToggle(DependencyObject obj, Type value)
        {
            obj.SetValue(ToggleProperty, value);
        }

        public static bool GetIsInverted(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsInvertedProperty);
        }

        public static void SetIsInverted(DependencyObject obj, bool value)
        {
            obj.SetValue(IsInvertedProperty, value);
        }

        public static void TogglePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement fe))
                return;

            var toggleType = GetToggle(fe);
            // Setting IsInverted before Toggle does nothing until Toggle arrives, at which point
            // both are read.
            if (toggleType == null)
                return;

            // In the designer the element always counts as visible; otherwise it is visible only
            // when the resolved instance is an IFeatureToggle whose Enabled is true, so a
            // non-toggle instance or a disabled one hides it.
            var visible = DesignerProperties.GetIsInDesignMode(fe) ||
                          (IoC.GetInstance(toggleType, "") is IFeatureToggle toggle && toggle.Enabled);

            // Example: an enabled toggle with IsInverted true collapses the element, so pairing an
            // inverted and a plain element on one toggle shows exactly one of them.
            if (GetIsInverted(fe))
            {
                visible = !visible;
            }

            fe.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
