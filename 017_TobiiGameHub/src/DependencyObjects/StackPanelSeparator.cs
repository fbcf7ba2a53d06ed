/*
 * Inserts a separator, built from a DataTemplate, between each pair of a panel's children and
 * keeps the separators in step with which children are shown. Setting the attached
 * SeparatorTemplate on a Panel creates a state manager, stored on the panel through a private
 * attached property. The manager waits for the panel's Loaded event. On first load it snapshots
 * the children, inserts the separators, subscribes to each child's visibility changes and
 * recomputes separator visibility whenever one fires.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;

namespace Tobii.GameHub.DependencyObjects
{
    public class StackPanelSeparator : DependencyObject
    {
        // ReSharper disable InconsistentNaming
        [PublicAPI]
        public static readonly DependencyProperty SeparatorTemplateProperty = DependencyProperty.RegisterAttached(
            "SeparatorTemplate",
            typeof(DataTemplate),
            typeof(StackPanelSeparator),
            new PropertyMetadata(null, OnSeparatorTemplateChanged));

        private static readonly DependencyProperty SeparatorTemplateInstanceProperty = DependencyProperty.RegisterAttached(
            "SeparatorTemplateInstance",
            typeof(SeparatorStateManager),
            typeof(StackPanelSeparator),
            new PropertyMetadata(null));
        
        [PublicAPI]
        public static void SetSeparatorTemplate(DependencyObject element, DataTemplate value)
        {
            element.SetValue(SeparatorTemplateProperty, value);
        }

        // ReSharper disable once UnusedMember.Global
        [PublicAPI]
        public static DataTemplate GetSeparatorTemplate(DependencyObject element)
        {
            return (DataTemplate)element.GetValue(SeparatorTemplateProperty);
        }

        private static void OnSeparatorTemplateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Only the first assignment takes effect, and a target that is not a Panel is ignored.
            if (dependencyPropertyChangedEventArgs.OldValue != null)
            {
                // Changing after startup not currently supported.
                return;
            }

            (dependencyObject as Panel)?.SetValue(
                SeparatorTemplateInstanceProperty,
                new SeparatorStateManager(dependencyObject as Panel, dependencyPropertyChangedEventArgs.NewValue as DataTemplate).Initialize());
        }

        private class SeparatorStateManager
        {
            private readonly Panel _panel;
            private readonly DataTemplate _dataTemplate;

            private UIElement[] _realElements;
            private UIElement[] _separatorElements;

            public SeparatorStateManager(Panel panel, DataTemplate dataTemplate)
            {
                _panel = panel;
                _dataTemplate = dataTemplate;
            }

            public SeparatorStateManager Initialize()
            {
                _panel.Loaded += PanelOnLoaded;
                return this;
            }

            private void PanelOnLoaded(object sender, RoutedEventArgs routedEventArgs)
            {
                // Loaded can fire again when the panel is re-added to the tree, and a non-null
                // snapshot means separators were already inserted. An empty panel still stores an
                // empty snapshot, so children added later never get separators.
                if (_realElements != null)
                {
                    return;
                }
                
                _realElements = _panel.Children.Cast<UIElement>().ToArray();

                if (_realElements.Length == 0)
                {
                    return;
                }
                
                // One separator per gap, so n-1 for n children; each starts Hidden until
                // UpdateSeparators decides.
                _separatorElements = Enumerable
                    .Range(0, _realElements.Length - 1)
                    .Select(i => new ContentControl {ContentTemplate = _dataTemplate, Visibility = Visibility.Hidden})
                    .ToArray();

                // Inserting from the last gap backward keeps earlier indices valid. For A, B, C,
                // S1 goes in at 2 giving A, B, S1, C, then S0 goes in at 1 giving A, S0, B, S1, C.
                for (var i = _separatorElements.Length; i > 0; i--)
                {
                    _panel.Children.Insert(i, _separatorElements[i - 1]);
                }

                foreach (var uiElement in _realElements)
                {
                    uiElement.IsVisibleChanged += PanelChildIsVisibleChanged;
                }
                
                UpdateSeparators();
            }

            private void PanelChildIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
            {
                UpdateSeparators();
            }

            /// <summary>
            /// The flag records whether any earlier child is not collapsed. Until one is,
            /// separators stay Hidden. After that, a separator shows when the child after it is not
            /// collapsed and collapses otherwise. With A collapsed and B and C visible, S0 is
            /// Hidden and S1 Visible, so no separator leads B.
            /// </summary>
            private void UpdateSeparators()
            {
                var showLeadingSeparator = _realElements[0].Visibility != Visibility.Collapsed;

                for(var i = 1; i < _realElements.Length; i++)
                {
                    var elementVisibility = _realElements[i].Visibility;
                    if (showLeadingSeparator)
                    {
                        _separatorElements[i - 1].Visibility = elementVisibility != Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
                    }
                    else
                    {
                        _separatorElements[i - 1].Visibility = Visibility.Hidden;
                        showLeadingSeparator = elementVisibility != Visibility.Collapsed;
                    }
                }
            }
        }
    }
}
