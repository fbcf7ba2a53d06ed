/*
 * Replaces two Caliburn.Micro ViewLocator delegates with wrappers that fall back to the delegates
 * they replace. One lets a model implementing ISupportCustomView pick a view by its tag, and the
 * other walks up the model's base classes until a view type is found.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    using System;
    using System.Reflection;
    using System.Windows;
    using Caliburn.Micro;

    public class CustomViewInterceptor
    {
        public const string ViewSuffix = "View";

        /// <summary>
        /// Each call wraps whatever LocateForModel currently is, so two calls stack two wrappers.
        /// </summary>
        public void InterceptViewLocator()
        {
            var originalLocatorStrategy = ViewLocator.LocateForModel;
            ViewLocator.LocateForModel = (model, displayLocation, context) =>
            {
                var modelType = model.GetType();
                if (typeof(ISupportCustomView).IsAssignableFrom(modelType))
                {
                    var type = ViewLocator.LocateTypeForModelType(model.GetType(), displayLocation, context);
                    var customViewTag = ((ISupportCustomView)model).CustomViewTag;
                    // Example: if the normal view type is in namespace N and the tag is Compact,
                    // this looks only in the executing assembly for N.CompactView.
                    var locateType = Assembly.GetExecutingAssembly().GetType($"{type.Namespace}.{customViewTag}{ViewSuffix}");
                    if (locateType != null)
                    {
                        // The custom view needs a public parameterless constructor; a type that is
                        // not a UIElement falls through to the original locator.
                        var view = Activator.CreateInstance(locateType) as UIElement;
                        if (view != null)
                        {
                            return view;
                        }
                    }
                }

                return originalLocatorStrategy(model, displayLocation, context);
            };
        }

        public void LocateForSubclasses()
        {
            var defaultLocator = ViewLocator.LocateTypeForModelType;
            ViewLocator.LocateTypeForModelType = (modelType, displayLocation, context) =>
            {
                // first try the current model type.
                var viewType = defaultLocator(modelType, displayLocation, context);
                // The walk stops at object; if no level has a view, null is returned just as the
                // default locator would return it.
                while (viewType == null && modelType != typeof(object))
                {
                    // moves up to the model's base class and use the same naming convention.
                    modelType = modelType.BaseType;
                    viewType = defaultLocator(modelType, displayLocation, context);
                }

                return viewType;
            };
        }
    }
}
