// Stand-in for Caliburn.Micro.Platform 3.x: XamlPlatformProvider (the WPF dispatcher and view closing).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class XamlPlatformProvider : IPlatformProvider
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        private bool CheckAccess()
        {
            return _dispatcher == null || _dispatcher.CheckAccess();
        }

        public void BeginOnUIThread(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Action action)
        {
            return _dispatcher.InvokeAsync(action).Task;
        }

        public void OnUIThread(Action action)
        {
            if (CheckAccess())
            {
                action();
                return;
            }

            Exception exception = null;
            _dispatcher.Invoke(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            });

            if (exception != null)
            {
                throw new TargetInvocationException("An error occurred while dispatching a call to the UI Thread", exception);
            }
        }

        public void ExecuteOnLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                return;
            }

            if (element.IsLoaded)
            {
                handler(element);
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        /// <summary>
        /// A conducted screen closes through its conductor; otherwise its window closes (with the
        /// dialog result when one is given).
        /// </summary>
        public Action GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            if (viewModel is IChild child && child.Parent is IConductor conductor)
            {
                return () => conductor.CloseItem(viewModel);
            }

            foreach (var contextualView in views)
            {
                var viewType = contextualView.GetType();
                var closeMethod = viewType.GetMethod("Close", Type.EmptyTypes);
                if (closeMethod != null)
                {
                    return () =>
                    {
                        if (dialogResult != null && contextualView is Window window && window.IsVisible)
                        {
                            try
                            {
                                window.DialogResult = dialogResult;
                                return;
                            }
                            catch (InvalidOperationException)
                            {
                                // Not shown as a dialog: close it plainly.
                            }
                        }

                        closeMethod.Invoke(contextualView, null);
                    };
                }
            }

            // A view with an IsOpen property but no Close method is left open here; Caliburn.Micro
            // sets its IsOpen to false.
            return () => { };
        }
    }
}
