// Stand-in for Caliburn.Micro.Platform 3.x: IWindowManager and WindowManager (windows are created
// only when asked to show one).
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Caliburn.Micro's IWindowManager also declares ShowPopup, which this stub does not have.
    /// </summary>
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Shows a view model in a window: its located view, or a window around it; each settings entry
    /// sets the window property of that name.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, context, settings).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, false, context, settings).Show();
        }

        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = EnsureWindow(rootModel, ViewLocator.LocateForModel(rootModel, null, context), isDialog);
            ViewModelBinder.Bind(rootModel, view, context);

            if (string.IsNullOrEmpty(view.Title) && rootModel is IHaveDisplayName
                && BindingOperations.GetBindingBase(view, Window.TitleProperty) == null)
            {
                view.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.TwoWay });
            }

            ApplySettings(view, settings);
            new WindowConductor(rootModel, view);
            return view;
        }

        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (view is Window window)
            {
                var owner = InferOwnerOf(window);
                if (owner != null && isDialog)
                {
                    window.Owner = owner;
                }

                return window;
            }

            window = new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            window.SetValue(View.IsGeneratedProperty, true);

            var inferredOwner = InferOwnerOf(window);
            if (inferredOwner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = inferredOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return window;
        }

        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            var active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            active = active ?? (PresentationSource.FromVisual(application.MainWindow) == null ? null : application.MainWindow);
            return active == window ? null : active;
        }

        private static void ApplySettings(Window target, IEnumerable<KeyValuePair<string, object>> settings)
        {
            if (settings == null)
            {
                return;
            }

            var type = target.GetType();
            foreach (var pair in settings)
            {
                type.GetProperty(pair.Key)?.SetValue(target, pair.Value, null);
            }
        }

        /// <summary>
        /// Activates the model with its window and keeps the two closing together: closing the
        /// window closes the model, closing the model closes the window.
        /// </summary>
        private sealed class WindowConductor
        {
            private readonly object _model;
            private readonly Window _view;
            private bool _deactivatingFromView;
            private bool _deactivateFromViewModel;

            public WindowConductor(object model, Window view)
            {
                _model = model;
                _view = view;

                ScreenExtensions.TryActivate(model);

                // This stub never hooks Window.Closing. Caliburn.Micro also does that for an
                // IGuardClose model, so its CanClose can cancel the window closing; here the
                // window always closes.
                if (model is IDeactivate deactivatable)
                {
                    view.Closed += Closed;
                    deactivatable.Deactivated += Deactivated;
                }
            }

            private void Closed(object sender, System.EventArgs e)
            {
                _view.Closed -= Closed;

                if (_deactivateFromViewModel)
                {
                    return;
                }

                var deactivatable = (IDeactivate)_model;
                _deactivatingFromView = true;
                deactivatable.Deactivate(true);
                _deactivatingFromView = false;
            }

            private void Deactivated(object sender, DeactivationEventArgs e)
            {
                if (!e.WasClosed)
                {
                    return;
                }

                ((IDeactivate)_model).Deactivated -= Deactivated;

                if (_deactivatingFromView)
                {
                    return;
                }

                _deactivateFromViewModel = true;
                _view.Close();
                _deactivateFromViewModel = false;
            }
        }
    }
}
