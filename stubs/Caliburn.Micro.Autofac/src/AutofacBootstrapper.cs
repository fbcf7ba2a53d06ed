// Stand-in for the Caliburn.Micro Autofac bootstrapper: AutofacBootstrapper<TRootViewModel>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Autofac;

namespace Caliburn.Micro
{
    /// <summary>
    /// Builds an Autofac container holding the view models and views of the selected assemblies,
    /// plus what ConfigureContainer adds; at start-up it shows the root view model.
    /// </summary>
    public class AutofacBootstrapper<TRootViewModel> : BootstrapperBase
    {
        public AutofacBootstrapper(bool useApplication = true) : base(useApplication)
        {
        }

        protected IContainer Container { get; private set; }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly, typeof(TRootViewModel).Assembly }.Distinct();
        }

        protected override void Configure()
        {
            var assemblies = AssemblySource.Instance.Concat(SelectAssemblies()).Distinct().ToArray();
            var builder = new ContainerBuilder();

            builder.RegisterAssemblyTypes(assemblies)
                .Where(type => type.Name.EndsWith("ViewModel") && !type.IsAbstract)
                .AsSelf()
                .InstancePerDependency();

            builder.RegisterAssemblyTypes(assemblies)
                .Where(type => type.Name.EndsWith("View") && !type.IsAbstract && typeof(UIElement).IsAssignableFrom(type))
                .AsSelf()
                .InstancePerDependency();

            // The package's bootstrapper also registers a window manager and event aggregator
            // itself; this stub does not.
            ConfigureContainer(builder);

            Container = builder.Build();
        }

        /// <summary>
        /// Adds the application's registrations (the window manager and event aggregator among them).
        /// </summary>
        protected virtual void ConfigureContainer(ContainerBuilder builder)
        {
        }

        /// <summary>
        /// This stub ignores key; the package looks up a non-empty key as a named service.
        /// </summary>
        protected override object GetInstance(Type service, string key)
        {
            if (Container.IsRegistered(service))
            {
                return Container.Resolve(service);
            }

            throw new Exception($"Could not locate any instances of contract {service.Name}.");
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return Container.Resolve(typeof(IEnumerable<>).MakeGenericType(service)) as IEnumerable<object>;
        }

        protected override void PrepareApplication()
        {
            Application.Startup += OnStartup;
            Application.DispatcherUnhandledException += OnUnhandledException;
            base.PrepareApplication();
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
            DisplayRootViewFor<TRootViewModel>();
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }
    }
}
