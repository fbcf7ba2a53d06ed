using Autofac;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.HidApis;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Domain.SupportedUnity;
using Tobii.GameHub.Domain.Utils;

namespace Tobii.GameHub.Domain
{
    /// <summary>
    /// Registers the game domain: install detection, the Unity game list, the features and their
    /// outputs, and the services the app's screens resolve. The games themselves are registered by
    /// the games module.
    /// </summary>
    public class AutofacModule : Module
    {
        protected override void Load(ContainerBuilder containerBuilder)
        {
            // Install detection: every detector feeds the one repository.
            containerBuilder.RegisterType<SteamApplicationPathProvider>().As<ISteamApplicationPathProvider>().SingleInstance();
            containerBuilder.RegisterType<EpicApplicationPathProvider>().As<IEpicApplicationPathProvider>().SingleInstance();
            containerBuilder.RegisterType<SteamGameInstallationDetector>().As<IGameInstallationDetector>().SingleInstance();
            containerBuilder.RegisterType<EpicGameInstallationDetector>().As<IGameInstallationDetector>().SingleInstance();
            containerBuilder.RegisterType<UninstallRegistryDetector>().As<IGameInstallationDetector>().SingleInstance();
            containerBuilder.RegisterType<KeepAlphaNumericCharactersEqualizer>().As<IEqualizer<string>>().SingleInstance();
            containerBuilder.RegisterType<InstalledApplicationRepository>().As<IInstalledApplicationsRepository>().SingleInstance();

            // Unity games, built through their factory delegates.
            containerBuilder.RegisterType<UnityGameListFactory>().As<IUnityGameListFactory>().SingleInstance();
            containerBuilder.RegisterType<UnityGamePluginInvoker>().AsSelf().SingleInstance();
            containerBuilder.RegisterType<UnityGameExecutableDetector>().As<IUnityGameExecutableDetector>().SingleInstance();
            containerBuilder.RegisterType<SupportedUnityApplication>().AsSelf();
            containerBuilder.RegisterType<AllFeaturesSupportedApplication>().AsSelf();

            // Features and outputs, one per game through their factory delegates; the FreeTrack
            // block and its registry value are shared by every game.
            containerBuilder.RegisterType<ExtendedViewFeature>().AsSelf();
            containerBuilder.RegisterType<ThirdPersonCameraFeature>().AsSelf();
            containerBuilder.RegisterType<FreeTrackApi>().AsSelf().SingleInstance();
            containerBuilder.RegisterType<FreeTrackHid>().AsSelf();
            containerBuilder.RegisterType<SimConnectHid>().AsSelf();
            containerBuilder.RegisterType<XPlaneHid>().AsSelf();
            containerBuilder.RegisterType<SharedMemoryExtendedViewApi>().AsSelf();

            containerBuilder.RegisterType<ApplicationActivationTracker>().As<IApplicationActivationTracker>().SingleInstance();
            containerBuilder.RegisterType<Prerequisite>().As<IPrerequisite>().SingleInstance();
            containerBuilder.RegisterType<Throttle>().As<IThrottle>();
            containerBuilder.RegisterType<TrackerConfiguration>().As<ITrackerConfiguration>();
            containerBuilder.RegisterType<EulaOnboarding>().As<IEulaOnboarding>().SingleInstance();
        }
    }
}
