/*
 * Keeps a two-way link between a Selector's SelectedValue and a bindable SelectedValue on the
 * behavior. A change to the behavior's value, or any change to the item collection, looks that
 * value up among the current ItemsSource items and pushes the match, or null, to the selector. A
 * selection that adds one item copies the selector's value back.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Tobii.GameHub.Behaviors
{
    public class SelectedValueBehavior : Behavior<Selector>
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            nameof(SelectedValue),
            typeof(object),
            typeof(SelectedValueBehavior),
            new FrameworkPropertyMetadata(null, OnSelectedValueChanged));

        public object SelectedValue
        {
            get => GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SelectedValueBehavior self && self.AssociatedObject != null)
            {
                self.AssociatedObject.SelectedValue = self.GetSelectedValue();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            ((INotifyCollectionChanged) AssociatedObject.Items).CollectionChanged += (sender, args) =>
            {
                // Re-applying after collection changes restores the selection once items matching
                // an earlier value arrive.
                AssociatedObject.SelectedValue = GetSelectedValue();
            };
            AssociatedObject.SelectionChanged += (_, e) =>
            {
                // Only a selection that adds exactly one item is copied back, so clearing the
                // selection leaves the bound value unchanged.
                if (e.AddedItems.Count == 1)
                {
                    SelectedValue = AssociatedObject.SelectedValue;
                }
            };
        }

        private object GetSelectedValue()
        {
            // Without ItemsSource there is nothing to match, so null is pushed and the selection
            // is cleared.
            var itemsSource = AssociatedObject.ItemsSource;
            if (itemsSource != null)
            {
                var items = itemsSource.Cast<object>();
                var currentValue = SelectedValue;
                // FirstOrDefault takes the first match; a null item or path value compares as
                // null.
                return !string.IsNullOrWhiteSpace(AssociatedObject.SelectedValuePath)
                    ? items.Select(i => GetDeepPropertyValue(i, AssociatedObject.SelectedValuePath))
                        .FirstOrDefault(o => Equals(o, currentValue))
                    : items.FirstOrDefault(o => Equals(o, currentValue));
            }

            return null;
        }

        /// <summary>
        /// Each segment is read as a public property name through GetProperty, so a segment naming
        /// no property gives null.
        /// </summary>
        private static object GetDeepPropertyValue(object obj, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return obj;
            }

            // Walks a dotted path one segment at a time: for "Owner.Name" it reads Owner from obj,
            // then Name from that result; a null anywhere along the way yields null.
            while (path.Contains('.'))
            {
                var dotIndex = path.IndexOf('.');
                var paths = path.Split('.');
                var next = path.Substring(dotIndex + 1);
                obj = obj?.GetType().GetProperty(paths[0])?.GetValue(obj, null);
                path = next;
            }

            return obj?.GetType().GetProperty(path)?.GetValue(obj, null);
        }
    }
}
