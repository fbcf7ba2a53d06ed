/*
 * An Autofac module that registers the hid devices, hid feature mappers, supported game
 * applications, game hub services, settings serializer and autostart registry key. Load just calls
 * one helper per group. Autofac resolves dependencies when objects are requested, so the order of
 * these calls does not decide what can depend on what. The lifetimes decide sharing:
 * SingleInstance objects are shared across the container, InstancePerLifetimeScope ones are shared
 * once per scope, and those with no lifetime are created anew on every resolution.
 */
using Autofac;
using Tobii.Oem.Gaming.Common.Registry;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.HidApis;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications;

namespace Tobii.Oem.Gaming.GameHub.Games
{
    public class CoreModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            RegisterHids(builder);
            RegisterSupportedApplications(builder);
            RegisterGameHubManagement(builder);
            RegisterSettingsSerializer(builder);
            RegisterRegistryKeys(builder);
            RegisterHidMappers(builder);

        }

        private static void RegisterHidMappers(ContainerBuilder builder)
        {
            // These use the default per-dependency lifetime, so each call of a factory such as the
            // Func<FreeTrack, InfiniteScreenHidSettings, FreeTrackHidFeature> taken by a game
            // constructor yields a new feature. Autofac builds such Func factories from the
            // registration and matches the arguments by type.
            builder.RegisterType<FreeTrackHidFeature>().AsSelf();
            builder.RegisterType<VJoyHidFeature>().AsSelf();
            builder.RegisterType<SimConnectHidFeature>().AsSelf();
        }

        private static void RegisterHids(ContainerBuilder builder)
        {
            builder.RegisterType<FreeTrackApi>().AsSelf().SingleInstance();
            builder.RegisterType<SimConnectApi>().AsSelf().SingleInstance();
           
            // The tracker is a single instance, and the lambda below forwards ITobiiTracker to
            // that same object instead of creating a second one.
            builder.RegisterType<TobiiTracker>().AsSelf().SingleInstance();
            builder.Register(c => c.Resolve<TobiiTracker>()).As<ITobiiTracker>();
            builder.RegisterType<VJoy>().AsSelf().SingleInstance();
            // With no lifetime set, FreeTrack is built fresh on each resolution. Each Func<double,
            // FreeTrack> call from a game constructor therefore gets a separate instance, with the
            // double passed to its constructor.
            builder.RegisterType<FreeTrack>();
            builder.RegisterType<SimConnectHid>().AsSelf().SingleInstance();
        }

        private static void RegisterSupportedApplications(ContainerBuilder builder)
        {

            // Each game is exposed only through the interfaces it implements, not as its concrete
            // class, so consumers must resolve it by interface. One instance is shared per
            // lifetime scope.
            builder.RegisterType<TakeOnHelicopters>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<Prepar3D>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<IronfrontLiberation1944>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<IL2SturmovikBattleOfStalingrad>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<FlightSimulatorX>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<FarmingSimulator15>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<EuroTruckSimulator2>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<EliteDangerous>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<DcsWorld>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<DayZ>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<Arma3>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<Arma2OperationArrowhead>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<Arma2>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<UnityGameListFactory>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<UnityFeatureFactory>().AsImplementedInterfaces().InstancePerLifetimeScope();
            // Unlike the registrations above it, this persistence class is exposed only as itself.
            builder.RegisterType<UnityGamePluginSettingsPersistence>().AsSelf().InstancePerLifetimeScope();
        }

        private static void RegisterGameHubManagement(ContainerBuilder builder)
        {
            builder.RegisterType<HardcodedUnsupportedApllicationsProvider>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<SupportedApplicationRepo>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<SettingsPersistence>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<SteamGameInstallationDetector>().AsSelf().InstancePerLifetimeScope();
            builder.RegisterType<UninstallRegistryDetector>().AsSelf().InstancePerLifetimeScope();
            builder.RegisterType<InstalledGamesRepository>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<KeepAlphaNumericCharactersEqualizer>().AsImplementedInterfaces().InstancePerLifetimeScope();
            // The driver detector and plugin invoker are single instances, while the other
            // management services live per lifetime scope.
            builder.RegisterType<VJoyDriverInstallationDetector>().AsImplementedInterfaces().SingleInstance();
            builder.RegisterType<UnityGamePluginInvoker>().AsSelf().SingleInstance();
            builder.RegisterType<Domain.GameHub>().AsImplementedInterfaces().InstancePerLifetimeScope();
            builder.RegisterType<GameHubVersionMonitor>().AsImplementedInterfaces().InstancePerLifetimeScope();
        }

        private void RegisterSettingsSerializer(ContainerBuilder builder)
        {
            // No lifetime is set, so every consumer gets its own serializer instance.
            builder.RegisterType<LegacySettingsSerializer>().AsImplementedInterfaces();
        }

        private void RegisterRegistryKeys(ContainerBuilder builder)
        {
            // Exposed only as the AutostartRegistryKey base type, so asking for the concrete class
            // will not resolve; one instance per container.
            builder.RegisterType<InfiniteScreenAutostartRegistryKey>().As<AutostartRegistryKey>().SingleInstance();
        }
    }
}
