// Stand-in for Caliburn.Micro.Platform 3.x: ViewModelBinder and its name conventions (x:Name of an
// element -> property or method of the view model).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ViewModelBinder
    {
        /// <summary>
        /// Makes the view model the view's data context, applies the name conventions and attaches
        /// the view to the view model.
        /// </summary>
        public static Action<object, DependencyObject, object> Bind = (viewModel, view, context) =>
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
                var conventionView = element is Window window && (bool)window.GetValue(View.IsGeneratedProperty)
                    ? window.Content as FrameworkElement
                    : element;
                if (conventionView != null)
                {
                    ConventionManager.ApplyConventions(viewModel, conventionView);
                }
            }

            if (viewModel is IViewAware viewAware && view != null)
            {
                viewAware.AttachView(view, context);
            }
        };
    }

    internal static class ConventionManager
    {
        private static readonly BooleanToVisibilityConverter BooleanToVisibility = new BooleanToVisibilityConverter();

        /// <summary>
        /// A template that shows each item through its own located view.
        /// </summary>
        public static DataTemplate DefaultItemTemplate
        {
            get
            {
                var factory = new FrameworkElementFactory(typeof(ContentControl));
                factory.SetBinding(View.ModelProperty, new Binding());
                factory.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
                factory.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
                return new DataTemplate { VisualTree = factory };
            }
        }

        public static void ApplyConventions(object viewModel, FrameworkElement view)
        {
            var viewModelType = viewModel.GetType();
            foreach (var element in GetNamedElements(view))
            {
                var method = viewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == element.Name && !m.IsSpecialName);
                if (method != null)
                {
                    BindAction(element, method, viewModelType);
                    continue;
                }

                // '_' in a name is a property path: Parent_Child binds Parent.Child.
                var parts = element.Name.Trim('_').Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                var ownerType = viewModelType;
                var property = ownerType.GetProperty(parts[0], BindingFlags.Public | BindingFlags.Instance);
                for (var i = 1; i < parts.Length && property != null; i++)
                {
                    ownerType = property.PropertyType;
                    property = ownerType.GetProperty(parts[i], BindingFlags.Public | BindingFlags.Instance);
                }

                if (property != null)
                {
                    BindProperty(element, string.Join(".", parts), property, ownerType);
                }
            }
        }

        /// <summary>
        /// Named elements of the view, not looking inside nested user controls.
        /// </summary>
        public static IEnumerable<FrameworkElement> GetNamedElements(FrameworkElement view)
        {
            var queue = new Queue<object>(LogicalTreeHelper.GetChildren(view).Cast<object>());
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current is FrameworkElement element)
                {
                    if (!string.IsNullOrEmpty(element.Name))
                    {
                        yield return element;
                    }

                    if (element is UserControl)
                    {
                        continue;
                    }
                }

                if (current is DependencyObject dependencyObject)
                {
                    foreach (var child in LogicalTreeHelper.GetChildren(dependencyObject))
                    {
                        queue.Enqueue(child);
                    }
                }
            }
        }

        private static bool HasBinding(FrameworkElement element, DependencyProperty property)
        {
            return BindingOperations.GetBindingBase(element, property) != null;
        }

        private static void SetBinding(FrameworkElement element, DependencyProperty property, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null)
        {
            if (HasBinding(element, property))
            {
                return;
            }

            var binding = new Binding(path) { Mode = mode, Converter = converter };
            if (mode == BindingMode.TwoWay)
            {
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }

            BindingOperations.SetBinding(element, property, binding);
        }

        private static bool IsSimple(Type type)
        {
            return type == typeof(string) || type.IsValueType;
        }

        private static string Singularize(string name)
        {
            if (name.EndsWith("ies"))
            {
                return name.Substring(0, name.Length - 3) + "y";
            }

            // Only one trailing "s" is removed here; Caliburn.Micro's Singularize trims every
            // trailing "s", so names ending in "ss" give different selection names there.
            return name.EndsWith("s") ? name.Substring(0, name.Length - 1) : name;
        }

        private static void BindProperty(FrameworkElement element, string name, PropertyInfo property, Type viewModelType)
        {
            var owner = name.Substring(0, name.Length - property.Name.Length);
            var writable = property.CanWrite && property.GetSetMethod() != null;
            switch (element)
            {
                case Selector selector:
                    // A locally set ItemsSource is overwritten here, since only an existing
                    // binding is checked; Caliburn.Micro skips the element when ItemsSource
                    // already has a binding or a value.
                    SetBinding(selector, ItemsControl.ItemsSourceProperty, name);
                    var singular = Singularize(property.Name);
                    var selected = new[] { "Active" + singular, "Selected" + singular, "Current" + singular }
                        .Select(viewModelType.GetProperty).FirstOrDefault(p => p != null);
                    if (selected != null)
                    {
                        SetBinding(selector, Selector.SelectedItemProperty, owner + selected.Name, BindingMode.TwoWay);
                    }

                    if (selector is TabControl tabControl)
                    {
                        if (tabControl.ContentTemplate == null && tabControl.ContentTemplateSelector == null)
                        {
                            tabControl.ContentTemplate = DefaultItemTemplate;
                        }

                        if (string.IsNullOrEmpty(tabControl.DisplayMemberPath) && tabControl.ItemTemplate == null)
                        {
                            tabControl.DisplayMemberPath = "DisplayName";
                        }
                    }
                    else
                    {
                        ApplyItemTemplate(selector, property);
                    }

                    break;
                case ItemsControl itemsControl:
                    SetBinding(itemsControl, ItemsControl.ItemsSourceProperty, name);
                    ApplyItemTemplate(itemsControl, property);
                    break;
                case TextBox textBox:
                    SetBinding(textBox, TextBox.TextProperty, name, writable ? BindingMode.TwoWay : BindingMode.OneWay);
                    break;
                case TextBlock textBlock:
                    SetBinding(textBlock, TextBlock.TextProperty, name, BindingMode.OneWay);
                    break;
                case ToggleButton toggleButton:
                    SetBinding(toggleButton, ToggleButton.IsCheckedProperty, name, writable ? BindingMode.TwoWay : BindingMode.OneWay);
                    break;
                case RangeBase rangeBase:
                    SetBinding(rangeBase, RangeBase.ValueProperty, name, writable ? BindingMode.TwoWay : BindingMode.OneWay);
                    break;
                case Image image:
                    SetBinding(image, Image.SourceProperty, name, BindingMode.OneWay);
                    break;
                case ContentControl contentControl:
                    if (IsSimple(property.PropertyType))
                    {
                        SetBinding(contentControl, ContentControl.ContentProperty, name, BindingMode.OneWay);
                    }
                    else
                    {
                        SetBinding(contentControl, View.ModelProperty, name, BindingMode.OneWay);
                    }

                    break;
                default:
                    if (property.PropertyType == typeof(bool))
                    {
                        SetBinding(element, UIElement.VisibilityProperty, name, BindingMode.OneWay, BooleanToVisibility);
                    }
                    else if (property.PropertyType == typeof(Visibility))
                    {
                        SetBinding(element, UIElement.VisibilityProperty, name, BindingMode.OneWay);
                    }
                    else
                    {
                        SetBinding(element, FrameworkElement.DataContextProperty, name, BindingMode.OneWay);
                    }

                    break;
            }
        }

        private static void ApplyItemTemplate(ItemsControl itemsControl, PropertyInfo property)
        {
            if (!string.IsNullOrEmpty(itemsControl.DisplayMemberPath)
                || itemsControl.ItemTemplate != null
                || itemsControl.ItemTemplateSelector != null
                || HasBinding(itemsControl, ItemsControl.DisplayMemberPathProperty)
                || HasBinding(itemsControl, ItemsControl.ItemTemplateProperty))
            {
                return;
            }

            var itemType = property.PropertyType.GetInterfaces().Concat(new[] { property.PropertyType })
                .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(t => t.GetGenericArguments()[0]).FirstOrDefault();
            if (itemType != null && IsSimple(itemType))
            {
                return;
            }

            itemsControl.ItemTemplate = DefaultItemTemplate;
        }

        /// <summary>
        /// A clickable element named like a method calls it on click (as a Message.Attach, so a
        /// second binding leaves it alone), enabled by Can{Method}.
        /// </summary>
        private static void BindAction(FrameworkElement element, MethodInfo method, Type viewModelType)
        {
            // Only buttons get an action here, and a non-button named like a method gets no
            // binding at all. Caliburn.Micro attaches the message to any named element and fires
            // it on that element type's default event.
            if (Message.GetAttach(element) != null || !(element is ButtonBase))
            {
                return;
            }

            var names = GetNamedElements(FindRoot(element)).Select(e => e.Name).ToList();
            // Caliburn.Micro writes each parameter's own name, or its $special value, into the
            // message and resolves it when the action runs. Here, a parameter with no element of
            // that name becomes "$default".
            var parameters = method.GetParameters()
                .Select(p => names.FirstOrDefault(n => string.Equals(n, p.Name, StringComparison.OrdinalIgnoreCase)) ?? "$default");
            Message.SetAttach(element, $"{method.Name}({string.Join(", ", parameters)})");

            var guard = viewModelType.GetProperty("Can" + method.Name);
            if (guard != null && guard.PropertyType == typeof(bool))
            {
                SetBinding(element, UIElement.IsEnabledProperty, guard.Name, BindingMode.OneWay);
            }
        }

        private static FrameworkElement FindRoot(FrameworkElement element)
        {
            var current = element;
            while (current.Parent is FrameworkElement parent && !(current is UserControl))
            {
                current = parent;
            }

            return current;
        }
    }
}
