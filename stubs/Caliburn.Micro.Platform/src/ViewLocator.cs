// Stand-in for Caliburn.Micro.Platform 3.x: ViewLocator (view by naming convention ViewModel -> View)
// and TypeMappingConfiguration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Only DefaultSubNamespaceForViews is kept here; the package's configuration also carries view
    /// model sub-namespace, suffix and name-format settings.
    /// </summary>
    public class TypeMappingConfiguration
    {
        public string DefaultSubNamespaceForViews { get; set; } = "Views";
    }

    /// <summary>
    /// Finds the view type for a view model type: namespace mappings first, then the default rule
    /// (".ViewModels." becomes ".Views.", "ViewModel" becomes "View"), then the view model's own
    /// namespace. Views come from the container when registered, else are created.
    /// </summary>
    public static class ViewLocator
    {
        private sealed class NamespaceMapping
        {
            public string Source;
            public string[] Targets;
            public string ViewSuffix;
        }

        private static readonly List<NamespaceMapping> Mappings = new List<NamespaceMapping>();
        private static TypeMappingConfiguration _configuration = new TypeMappingConfiguration();

        public static void ConfigureTypeMappings(TypeMappingConfiguration config)
        {
            _configuration = config ?? new TypeMappingConfiguration();
            Mappings.Clear();
        }

        public static void AddNamespaceMapping(string nsSource, string[] nsTargets, string viewSuffix = "View")
        {
            Mappings.Add(new NamespaceMapping { Source = nsSource, Targets = nsTargets, ViewSuffix = viewSuffix });
        }

        public static void AddNamespaceMapping(string nsSource, string nsTarget, string viewSuffix = "View")
        {
            AddNamespaceMapping(nsSource, new[] { nsTarget }, viewSuffix);
        }

        private static string BaseName(string typeName)
        {
            if (typeName.EndsWith("ViewModel"))
            {
                return typeName.Substring(0, typeName.Length - "ViewModel".Length);
            }

            return typeName.EndsWith("Model") ? typeName.Substring(0, typeName.Length - "Model".Length) : typeName;
        }

        private static IEnumerable<string> CandidateViewNames(Type modelType)
        {
            var ns = modelType.Namespace ?? string.Empty;
            var baseName = BaseName(modelType.Name);

            foreach (var mapping in Mappings.Where(m => m.Source == ns))
            {
                foreach (var target in mapping.Targets)
                {
                    yield return $"{target}.{baseName}{mapping.ViewSuffix}";
                }
            }

            var segments = ns.Split('.');
            var index = Array.LastIndexOf(segments, "ViewModels");
            if (index >= 0)
            {
                segments[index] = _configuration.DefaultSubNamespaceForViews;
                yield return $"{string.Join(".", segments)}.{baseName}View";
            }

            yield return string.IsNullOrEmpty(ns) ? $"{baseName}View" : $"{ns}.{baseName}View";
        }

        public static Func<Type, DependencyObject, object, Type> LocateTypeForModelType = (modelType, displayLocation, context) =>
        {
            var assemblies = AssemblySource.Instance.Concat(new[] { modelType.Assembly }).Distinct().ToList();
            foreach (var name in CandidateViewNames(modelType))
            {
                var viewType = assemblies.Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
                if (viewType != null && viewType != modelType)
                {
                    return viewType;
                }
            }

            return null;
        };

        public static Func<Type, DependencyObject, object, UIElement> LocateForModelType = (modelType, displayLocation, context) =>
        {
            var viewType = LocateTypeForModelType(modelType, displayLocation, context);

            return viewType == null
                ? new TextBlock { Text = $"Cannot find view for {modelType}." }
                : GetOrCreateViewType(viewType);
        };

        /// <summary>
        /// A view already attached to the model is used again, unless it is a window.
        /// </summary>
        public static Func<object, DependencyObject, object, UIElement> LocateForModel = (model, displayLocation, context) =>
        {
            if (model is IViewAware viewAware && viewAware.GetView(context) is UIElement view && !(view is Window))
            {
                if (!(view is FrameworkElement element) || element.Parent == null)
                {
                    return view;
                }
            }

            return LocateForModelType(model.GetType(), displayLocation, context);
        };

        private static UIElement GetOrCreateViewType(Type viewType)
        {
            UIElement view = null;
            try
            {
                view = IoC.GetAllInstances(viewType).FirstOrDefault() as UIElement;
            }
            catch (InvalidOperationException)
            {
                // IoC is not set up: the view is created below.
            }

            if (view != null)
            {
                return view;
            }

            if (viewType.IsInterface || viewType.IsAbstract || !typeof(UIElement).IsAssignableFrom(viewType))
            {
                return new TextBlock { Text = $"Cannot create {viewType.FullName}." };
            }

            // The package also calls the view's InitializeComponent by reflection on a located or
            // created view; this stub does not.
            return (UIElement)Activator.CreateInstance(viewType);
        }
    }
}
