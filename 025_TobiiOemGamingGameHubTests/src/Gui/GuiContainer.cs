using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Caliburn.Micro;
using Tobii.EyeX;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;
using Tobii.Oem.Gaming.GameHub.Games;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;

namespace Tobii.Oem.Gaming.GameHub.Tests.Gui
{
    /// <summary>
    /// The GUI app's container as CaliburnBootstrapper.ConfigureContainer fills it (its modules and
    /// its own registrations), holding the view models the tests drive. Left out: the window
    /// manager, the tray icon and the views, whose types need WPF, which Mono does not have; for the
    /// same reason the bootstrapper class itself cannot be loaded here.
    /// </summary>
    internal static class GuiContainer
    {
        public static IContainer Build()
        {
            return TestHost.Build(builder =>
            {
                builder.RegisterType<Host>().AsSelf().AsImplementedInterfaces().SingleInstance();
                builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
                builder.RegisterType<FeatureViewModelFactory>().As<IFeatureViewModelFactory>().SingleInstance();
                builder.RegisterType<ApplicationStatusReporterFactory>().As<IApplicationStatusReporterFactory>().SingleInstance();

                builder.RegisterType<SupportedApplicationDetailedViewModel>().AsSelf();
                builder.RegisterType<SensitivityGradientViewModel>().AsSelf();
            });
        }

        /// <summary>
        /// A Unity game with the given plug-in features, made by the app's own feature factory.
        /// </summary>
        public static SupportedUnityApplication UnityGame(IContainer container, string title, params string[] featureIds)
        {
            var pluginSettings = new GamePluginSettings();
            var factory = container.Resolve<IUnityFeatureFactory>().Configure(pluginSettings);
            return new SupportedUnityApplication(
                container.Resolve<IProcessEventSource>(),
                container.Resolve<UnityGamePluginInvoker>(),
                title.Replace(" ", ""),
                title,
                title.Replace(" ", "") + "Process",
                "http://localhost/" + title.Replace(" ", ""),
                new UnityGamePluginSettings(pluginSettings, featureIds.Select(factory.Create).ToList()),
                container.Resolve<ISettingsPersistence>(),
                container.Resolve<IUsageStatisticsRecorder>(),
                container.Resolve<IInstalledApplicationsRepository>());
        }

        /// <summary>
        /// Collects what is published on the app's event aggregator.
        /// </summary>
        public class Published : IHandle<object>
        {
            public readonly List<object> Messages = new List<object>();

            public Published(IEventAggregator eventAggregator)
            {
                eventAggregator.Subscribe(this);
            }

            public void Handle(object message)
            {
                Messages.Add(message);
            }
        }

        /// <summary>
        /// A folder that holds the Unity game: its executable beside its data folder.
        /// </summary>
        public static DirectoryInfo UnityGameFolder(SupportedUnityApplication game)
        {
            var folder = TestHost.TempPath(Path.GetRandomFileName());
            var processName = game.ProcessNames.Single();
            File.WriteAllText(Path.Combine(folder, processName + ".exe"), "");
            Directory.CreateDirectory(Path.Combine(folder, processName + "_Data"));
            return new DirectoryInfo(folder);
        }
    }
}
