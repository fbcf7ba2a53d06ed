// Stand-in for Caliburn.Micro 3.x: screen interfaces, ViewAware and Screen (activation lifecycle).
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    public class DeactivationEventArgs : EventArgs
    {
        public bool WasClosed;
    }

    public interface IActivate
    {
        bool IsActive { get; }

        void Activate();
    }

    public interface IDeactivate
    {
        void Deactivate(bool close);

        event EventHandler<DeactivationEventArgs> Deactivated;
    }

    public interface IClose
    {
        void TryClose(bool? dialogResult = null);
    }

    public interface IGuardClose : IClose
    {
        void CanClose(Action<bool> callback);
    }

    public interface IChild
    {
        object Parent { get; set; }
    }

    public interface IViewAware
    {
        void AttachView(object view, object context = null);

        object GetView(object context = null);
    }

    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, IGuardClose, INotifyPropertyChangedEx
    {
    }

    /// <summary>
    /// Remembers the views attached to a view model, keyed by context, and calls OnViewLoaded once
    /// the platform reports the view loaded.
    /// </summary>
    public class ViewAware : PropertyChangedBase, IViewAware
    {
        public static readonly object DefaultContext = new object();

        protected IDictionary<object, object> Views { get; } = new Dictionary<object, object>();

        void IViewAware.AttachView(object view, object context)
        {
            Views[context ?? DefaultContext] = view;
            OnViewAttached(view, context);
            PlatformProvider.Current.ExecuteOnLoad(view, OnViewLoaded);
        }

        protected virtual void OnViewAttached(object view, object context)
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }

        public virtual object GetView(object context = null)
        {
            Views.TryGetValue(context ?? DefaultContext, out var view);
            return view;
        }
    }

    /// <summary>
    /// Initializes once on first activation, then tracks activation and deactivation; closing goes
    /// through the platform (the conductor, or the view's window).
    /// </summary>
    public class Screen : ViewAware, IScreen, IChild
    {
        private object _parent;
        private string _displayName;
        private bool _isActive;
        private bool _isInitialized;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        public virtual object Parent
        {
            get => _parent;
            set
            {
                _parent = value;
                NotifyOfPropertyChange(nameof(Parent));
            }
        }

        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }

        public bool IsActive
        {
            get => _isActive;
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange(nameof(IsActive));
            }
        }

        public bool IsInitialized
        {
            get => _isInitialized;
            private set
            {
                _isInitialized = value;
                NotifyOfPropertyChange(nameof(IsInitialized));
            }
        }

        public event EventHandler<DeactivationEventArgs> Deactivated;

        void IActivate.Activate()
        {
            if (IsActive)
            {
                return;
            }

            if (!IsInitialized)
            {
                IsInitialized = true;
                OnInitialize();
            }

            IsActive = true;
            // Caliburn.Micro then raises an Activated event that says whether this call
            // initialized the screen. This stub has no such event.
            OnActivate();
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        void IDeactivate.Deactivate(bool close)
        {
            if (IsActive || (IsInitialized && close))
            {
                // Caliburn.Micro raises AttemptingDeactivation before this point. That event does
                // not exist in this stub.
                IsActive = false;
                OnDeactivate(close);
                Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
                if (close)
                {
                    Views.Clear();
                }
            }
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        public virtual void TryClose(bool? dialogResult = null)
        {
            PlatformProvider.Current.GetViewCloseAction(this, Views.Values, dialogResult).OnUIThread();
        }
    }
}
