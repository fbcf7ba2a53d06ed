/*
 * Adds two attached features to Expander. ContentMargin is a stored Thickness with no callback,
 * for templates to read. When PropagateIsMouseOverHeader is true, the code finds the first
 * ToggleButton in the expander's visual tree and reads the VisualStateGroups on that button's
 * template root. It then listens to the CommonStates group, so the read-only IsMouseOverHeader
 * mirrors whether the header is hovered or pressed. The action that removes the listener is kept
 * in a private attached property, so each later change of the flag detaches the earlier
 * subscription first. Setup waits for Loaded, because the ToggleButton is only reachable once the
 * template has been applied.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Tobii.Branding.Utils;


namespace Tobii.Branding.ThemesExtensions
{
    public static class ExpanderExtension
    {
        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.RegisterAttached(
            "ContentMargin",
            typeof(Thickness),
            typeof(ExpanderExtension),
            new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 0)));

        public static Thickness GetContentMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(ContentMarginProperty);
        }

        public static void SetContentMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(ContentMarginProperty, value);
        }

        public static readonly DependencyProperty PropagateIsMouseOverHeaderProperty = DependencyProperty.RegisterAttached(
            "PropagateIsMouseOverHeader",
            typeof(bool),
            typeof(ExpanderExtension),
            new FrameworkPropertyMetadata(false, OnPropagateIsMouseOverHeaderPropertyChanged));

        public static bool GetPropagateIsMouseOverHeader(DependencyObject obj)
        {
            return (bool)obj.GetValue(PropagateIsMouseOverHeaderProperty);
        }

        public static void SetPropagateIsMouseOverHeader(DependencyObject obj, bool value)
        {
            obj.SetValue(PropagateIsMouseOverHeaderProperty, value);
        }

        /// <summary>
        /// The key is private, so only this class can write IsMouseOverHeader; the public getter
        /// reads it through the key's DependencyProperty.
        /// </summary>
        private static readonly DependencyPropertyKey IsMouseOverHeaderPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
            "IsMouseOverHeader",
            typeof(bool),
            typeof(ExpanderExtension),
            new FrameworkPropertyMetadata(false));

        public static bool GetIsMouseOverHeader(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMouseOverHeaderPropertyKey.DependencyProperty);
        }

        private static void SetIsMouseOverHeader(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMouseOverHeaderPropertyKey, value);
        }

        /// <summary>
        /// Holds the closure that removes the current CurrentStateChanging handler, one per
        /// expander; it is null until a setup succeeds.
        /// </summary>
        private static readonly DependencyProperty UnsubscribeCommonStatesChangingHandlerProperty = DependencyProperty.RegisterAttached(
            "UnsubscribeCommonStatesChanging",
            typeof(Action),
            typeof(ExpanderExtension),
            new FrameworkPropertyMetadata(default(Action)));

        private static void OnPropagateIsMouseOverHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Expander expander))
                return;

            // Running the stored unsubscribe before anything else means that setting the flag to
            // false detaches the handler, and setting it to true again does not add a second one.
            if (expander.GetValue(UnsubscribeCommonStatesChangingHandlerProperty) is Action unsubscribeCommonStatesChangingHandler)
            {
                unsubscribeCommonStatesChangingHandler?.Invoke();
            }

            if (e.NewValue is bool propagateIsMouseOverHeaderPropertyValue && propagateIsMouseOverHeaderPropertyValue)
            {
                // Before Loaded the template tree is not built, so the ToggleButton search would
                // find nothing.
                if (!expander.IsLoaded)
                {
                    expander.Loaded += (_, _) => SetupPropagation(expander);
                }
                else
                {
                    SetupPropagation(expander);
                }
            }
        }

        private static void SetupPropagation(Expander expander)
        {
            // If any step of the lookup fails, no handler is attached and no unsubscribe is
            // stored, and IsMouseOverHeader keeps whatever value it had.
            var commonStates = GetToggleButtonVisualStateGroups(expander)?.FirstOrDefault(g => g.Name == "CommonStates");
            if (commonStates != null)
            {
                void CommonStatesOnCurrentStateChanging(object s, VisualStateChangedEventArgs e)
                {
                    // CurrentStateChanging is raised as a transition begins, so the flag updates
                    // at the start of the animation. Every other state name, for example Normal or
                    // Disabled, sets the flag to false.
                    SetIsMouseOverHeader(expander, e.NewState.Name is ("MouseOver" or "Pressed"));
                }

                commonStates.CurrentStateChanging += CommonStatesOnCurrentStateChanging;

                // The stored delegate captures this exact group and handler, so the next property
                // change removes precisely this subscription.
                expander.SetValue(UnsubscribeCommonStatesChangingHandlerProperty, (Action)Unsubscribe);

                void Unsubscribe()
                {
                    commonStates.CurrentStateChanging -= CommonStatesOnCurrentStateChanging;
                }
            }
        }

        /// <summary>
        /// Returns null when the expander has no ToggleButton, the button has no visual child, or
        /// that child is not a FrameworkElement.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<VisualStateGroup> GetToggleButtonVisualStateGroups(Expander expander)
        {
            var toggleButton = expander?.FindVisualChildren<ToggleButton>().FirstOrDefault();
            if (toggleButton is null)
            {
                return null;
            }
            if (VisualTreeHelper.GetChildrenCount(toggleButton) == 0)
            {
                return null;
            }
            // VisualStateGroups are attached to the root element of the ToggleButton's template,
            // which is its first visual child, not to the button itself.
            if (!(VisualTreeHelper.GetChild(toggleButton, 0) is FrameworkElement toggleButtonStyleRoot))
            {
                return null;
            }

            var groups = VisualStateManager.GetVisualStateGroups(toggleButtonStyleRoot);

            // GetVisualStateGroups returns a non-generic IList, so OfType gives a typed sequence
            // for the name lookup.
            return groups?.OfType<VisualStateGroup>();
        }
    }
}
