/*
 * Configures Caliburn.Micro on an Autofac container, with MainViewModel as the root view model.
 * The constructor runs Initialize, which attaches startup and unhandled-exception handlers to the
 * Application, and ConfigureContainer adds the shared modules and the application's singletons. At
 * startup, OnStartup resolves and starts the background services and sets how view models map to
 * views. It then calls the base startup and afterwards hides Application.MainWindow when the
 * -hidden argument was given.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    using System.Configuration;
    using System.Windows;
    using System.Windows.Threading;

    using Autofac;

    using Caliburn.Micro;

    using Tobii.EyeX;
    using Tobii.Oem.Gaming.Common;
    using Tobii.Oem.Gaming.Common.Extensions;
    using Tobii.Oem.Gaming.Common.Input;
    using Tobii.Oem.Gaming.GameHub.Games;
    using Tobii.Oem.Gaming.InfiniteScreen.Core;
    using Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck;
    using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;

    public class CaliburnBootstrapper : AutofacBootstrapper<MainViewModel>
    {
        /// <summary>
        /// Passing false skips Initialize, so constructing the bootstrapper does not touch the
        /// Application.
        /// </summary>
        public CaliburnBootstrapper(bool initializeAutomatic = true)
        {
            try
            {
                if (initializeAutomatic)
                {
                    Initialize();
                }
            }
            catch
            {
                // If Initialize fails partway, the handlers it attached are removed before
                // rethrowing, so a failed bootstrapper receives no startup or exception events.
                Application.Startup -= OnStartup;
                Application.DispatcherUnhandledException -= OnUnhandledException;
                throw;
            }
        }

        protected override void ConfigureContainer(ContainerBuilder builder)
        {
            // The base registrations come first; in Autofac the last registration of a service
            // wins, so the lines below can override them.
            base.ConfigureContainer(builder);

            builder.RegisterModule<CommonModule>();
            builder.RegisterModule<CoreModule>();

            // One shared Host is exposed both as itself and as every interface it implements, so
            // all of those services resolve to the same object.
            builder.RegisterType<Host>().AsSelf().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<InfiniteScreenNotifyIcon>().AsSelf().SingleInstance();
            builder.RegisterType<InfiniteScreenRegistryKey>().AsSelf().SingleInstance();
            // There is no SingleInstance here, so by Autofac's default each resolve builds a new
            // ShowWindowIpcEvent.
            builder.RegisterType<ShowWindowIpcEvent>().AsSelf();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            builder.RegisterType<FeatureViewModelFactory>().As<IFeatureViewModelFactory>().SingleInstance();
            builder.RegisterType<ApplicationStatusReporterFactory>().As<IApplicationStatusReporterFactory>().SingleInstance();
            builder.RegisterType<LoadWebContentService>().As<ILoadWebContentService>().SingleInstance();
        }

        /// <summary>
        /// A non-null prefix replaces the mappings with a single default sub-namespace for views;
        /// null maps types in ViewModels to same-named types ending in View in Views or
        /// PrototypeViews.
        /// </summary>
        public void SetupNamingConventions(string viewPrefix)
        {
            if (viewPrefix.IsNotNull())
            {
                ViewLocator.ConfigureTypeMappings(
                    new TypeMappingConfiguration
                    {
                        DefaultSubNamespaceForViews = viewPrefix
                    });
                return;
            }

            var namespaceOfThisClass = GetType().Namespace;

            ViewLocator.AddNamespaceMapping($"{namespaceOfThisClass}.ViewModels", new[] { $"{namespaceOfThisClass}.Views", $"{namespaceOfThisClass}.PrototypeViews" }, "View");
            ViewLocator.AddNamespaceMapping($"{namespaceOfThisClass}.ViewModels.FeatureSettings", new[] { $"{namespaceOfThisClass}.Views.FeatureSettings", $"{namespaceOfThisClass}.PrototypeViews.FeatureSettings" }, "View");
            // FeatureSettings view models are mapped a second time, so their views may also sit in
            // the Features namespaces.
            ViewLocator.AddNamespaceMapping($"{namespaceOfThisClass}.ViewModels.FeatureSettings", new[] { $"{namespaceOfThisClass}.Views.Features", $"{namespaceOfThisClass}.PrototypeViews.Features" }, "View");
        }

        protected override void OnStartup(object sender, StartupEventArgs startupEventArgs)
        {
            if (Container.IsNotNull())
            {
                // Runs before the services below are started.
                Container.Resolve<Host>().InitializeWpfAgent();
            }

            Container.Resolve<DirectInputDeviceRefreshThread>().Start();
            Container.Resolve<IProcessEventSource>().Start();
            Container.Resolve<Tobii.Oem.Gaming.GameHub.Domain.Interfaces.IGameHub>().Start();

            // Read from the appSettings of the configuration file; a missing key gives null, which
            // selects the namespace mappings.
            var viewPrefix = ConfigurationManager.AppSettings["ViewPrefix"];
            // Conventions are set before base.OnStartup, so the first view lookup already uses
            // them.
            SetupNamingConventions(viewPrefix);

            base.OnStartup(sender, startupEventArgs);

            // Started with -hidden (as at logon), only the tray icon shows; its open item or a
            // double-click shows the window.
            if (CommandLineArguments.HideAtStartup)
            {
                Application.MainWindow.Hide();
            }
        }
    }
}
