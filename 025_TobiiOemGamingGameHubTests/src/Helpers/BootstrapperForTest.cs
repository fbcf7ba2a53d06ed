/*
 * Builds the application's Autofac container through the real Caliburn.Micro bootstrapper, then
 * overlays test stubs on top of it. ConfigureForTest() first fills a fresh builder with fixed HID
 * settings, a stubbed InfiniteScreenHidFeature, an in-memory repo, a fake version monitor and
 * other stubs. It then passes that builder to ConfigureForTest(builder), which runs the base
 * ConfigureContainer and Configure and writes the stubs into the resulting Container. Finally it
 * sets up view naming conventions. ReplaceInstance and Resolve both act on that same Container, so
 * they are only usable after ConfigureForTest().
 */
using System;
using System.Windows;
using Autofac;
using Caliburn.Micro;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Tests.Helpers;
using Tobii.Oem.Gaming.GameHub.Tests.Helpers.Stubs;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Gui;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    public class BootstrapperForTest : CaliburnBootstrapper
    {
        /// <summary>
        /// Passed to SetupNamingConventions at the end of ConfigureForTest().
        /// </summary>
        public string ViewPrefix = "GameHubViews";
        public BootstrapperForTest() : base(false)
        {
        }

        /// <summary>
        /// The stub registrations are written into Container after the base configuration. Autofac
        /// uses the last registration of a service as its default, so a stub overrides the
        /// production component for the same service.
        /// </summary>
        public void ConfigureForTest(ContainerBuilder containerBuilder)
        {
            //different builders for real container and for test container
            ConfigureContainer(new ContainerBuilder());
            Configure();
            //Use the real and add test container
            containerBuilder.Update(Container);
        }

        public IContainer ConfigureForTest()
        {
            ContainerBuilder containerBuilder = new ContainerBuilder();
            //this would be done in code to allow different resolution of values 
            //default for testing:
            containerBuilder.RegisterInstance(new InfiniteScreenHidSettings(new SensitivityGradient(1, 1, 1, 1, 2), 0,
                new DoubleValueRange(0,1),
                new DoubleValueRange(0,1),
                new DoubleValueRange(0,1),
                new DoubleValueRange(0,1),
                new SensitivityGradient(1, 1, 1, 1, 2),
                1));

            //Feauture stubs
            containerBuilder.RegisterType<InfiniteScreenFeatureForTest>().As<InfiniteScreenHidFeature>();
            // AsImplementedInterfaces registers the type under each interface it implements, not
            // under its concrete type. A consumer asking for the interface gets the stub.
            containerBuilder.RegisterType<InMemoryRepo>().AsImplementedInterfaces();
            containerBuilder.RegisterType<FakeApplicationVersionMonitor>().AsImplementedInterfaces();
            
            containerBuilder.RegisterType<TrackerStub>().AsImplementedInterfaces();
            containerBuilder.RegisterType<LoadWebContentStub>().AsImplementedInterfaces();
            containerBuilder.RegisterType<SettingsSerializerStub>().AsImplementedInterfaces();
            containerBuilder.RegisterType<SettingsPersistenceStub>().AsImplementedInterfaces();
            containerBuilder.RegisterType<StatisticsRecorderStub>().AsImplementedInterfaces();
            
            //Set test config
            ConfigureForTest(containerBuilder);
            // Runs after Container exists, so naming conventions are set on a fully configured
            // container.
            SetupNamingConventions(ViewPrefix);
            return Container;
        }

        /// <summary>
        /// Methods that replaces an instance in the container in the first place
        /// </summary>
        /// <typeparam name="T">Interface Type being replaced</typeparam>
        /// <param name="instance">Test instance</param>
        public void ReplaceInstance<T>(object instance)
        {
            // This works only after ConfigureForTest() has created Container. Because the later
            // registration wins, later resolves of T return the given instance. Objects resolved
            // before the call keep whatever they already received.
            ContainerBuilder containerBuilder = new ContainerBuilder();
            // The instance is typed as object, so As<T> is what exposes it under the service T.
            containerBuilder.RegisterInstance(instance).As<T>();
            containerBuilder.Update(Container);
        }

        /// <summary>
        /// Empty override, so none of the base startup work runs during tests.
        /// </summary>
        protected override void OnStartup(object sender, StartupEventArgs startupEventArgs)
        {
           
        }
        public T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        public void Initialize()
        {
            
        }

        /// <summary>
        /// Version monitor that never checks anything. Its events fire only when a test calls
        /// FireEvents.
        /// </summary>
        public class FakeApplicationVersionMonitor : IApplicationVersionMonitor
        {
            public event EventHandler<NewDownloadableVersionAvailableEventArgs> NewDownloadableVersionAvailable;
            public event EventHandler<EventArgs> NewDownloadableVersionNotAvailable;
            public void CheckForNewVersion()
            {
                
            }

            public void Pause()
            {
                
            }

            public void Resume()
            {
                
            }

            public Version CurrentVersion => new Version(1,1,1);
            /// <summary>
            /// Builds a new DownloadableVersion from CurrentVersion (1.1.1) on every read, so the
            /// latest notified version always equals the current one.
            /// </summary>
            public DownloadableVersion LatestNotifiedDownloadableVersion => new DownloadableVersion(CurrentVersion);

            public void FireEvents()
            {
                // Raises "available" before "not available". Each event is skipped if it has no
                // subscribers.
                NewDownloadableVersionAvailable?.Invoke(this, new NewDownloadableVersionAvailableEventArgs(LatestNotifiedDownloadableVersion));
                NewDownloadableVersionNotAvailable?.Invoke(this, new EventArgs());
            }
        }
    }
}
