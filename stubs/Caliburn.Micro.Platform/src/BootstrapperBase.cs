// Stand-in for Caliburn.Micro.Platform 3.x: BootstrapperBase (starts the framework, hooks the
// application's events, hands IoC to the overrides). Its overridable members use no WPF type, so a
// class derived from it loads under Mono; OnStartup and OnUnhandledException, which do, are declared
// by AutofacBootstrapper<T>, their only overrider.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    public abstract class BootstrapperBase
    {
        private readonly bool _useApplication;
        private bool _isInitialized;
        // Held as object so the class loads where WPF is absent (Mono), as long as no WPF member runs.
        private object _application;

        protected BootstrapperBase(bool useApplication = true)
        {
            _useApplication = useApplication;
        }

        /// <summary>
        /// The application whose Startup, Exit and unhandled exceptions reach the overrides.
        /// </summary>
        protected Application Application
        {
            get => (Application)_application;
            set => _application = value;
        }

        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
            PlatformProvider.Current = new XamlPlatformProvider();
            StartRuntime();
        }

        private void StartRuntime()
        {
            foreach (var assembly in SelectAssemblies().Where(a => a != null && !AssemblySource.Instance.Contains(a)))
            {
                AssemblySource.Instance.Add(assembly);
            }

            if (_useApplication)
            {
                Application = Application.Current;
                PrepareApplication();
            }

            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
        }

        protected virtual void PrepareApplication()
        {
            Application.Exit += OnExit;
        }

        protected virtual void Configure()
        {
        }

        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected abstract object GetInstance(Type service, string key);

        protected abstract IEnumerable<object> GetAllInstances(Type service);

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected void DisplayRootViewFor<TViewModel>()
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.Get<TViewModel>());
        }
    }
}
