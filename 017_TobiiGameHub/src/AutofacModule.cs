/*
 * Builds the application's Autofac container by registering the services, view models, views,
 * tools and experiments the app resolves at runtime. Load registers shared infrastructure directly
 * and then calls private helpers, which either register named types or scan assemblies for types
 * matching a name, namespace or interface. RegisterNext wires up the state-and-message program,
 * its UI-thread scheduler, the file- and REST-backed data services, and the controllers and
 * adapters built on them. Many registrations are singletons, while scanned view models, views,
 * feature toggles, tools and experiments get a fresh instance on each resolve.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using AbreVinci.Embryo.App;

using Autofac;
using Autofac.Extras.AttributeMetadata;

using Caliburn.Micro;

using Newtonsoft.Json;

using Tobii.GameHub.ApplicationStatusCheck;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.FeatureToggles;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Domain.SupportedUnity;
using Tobii.GameHub.Experimental;
using Tobii.GameHub.Experimental.ExtendedViewAPI;
using Tobii.GameHub.Infrastructure.FeatureToggles;
using Tobii.GameHub.Next.App.Controllers;
using Tobii.GameHub.Next.App.Migration;
using Tobii.GameHub.Next.App.Services;
using Tobii.GameHub.Next.App.Statistics;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Infrastructure.FileSystem.Disk;
using Tobii.GameHub.Next.Infrastructure.RestApi.Http;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.GameHub.Next.ViewModels;
using Tobii.GameHub.Services;
using Tobii.GameHub.Tools.Localization.Rules;
using Tobii.GameHub.Tools.Metrics;
using Tobii.GameHub.ViewModels;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.GameHub
{
    /// <summary>
    /// Autofac module: registering it with a ContainerBuilder runs Load while the container is
    /// being built.
    /// </summary>
    public class AutofacModule : Autofac.Module
    {
        /// <summary>
        /// Registration order matters wherever one service is registered more than once. Autofac
        /// resolves a single service from its last registration, while resolving IEnumerable of
        /// that service returns all of them in registration order.
        /// </summary>
        protected override void Load(ContainerBuilder containerBuilder)
        {
            // Lets components carry metadata declared through attributes on their classes, which
            // consumers can read together with the resolved instance.
            containerBuilder.RegisterModule<AttributedMetadataModule>();

            // Paths
            containerBuilder.RegisterType<GameHubPaths>().AsImplementedInterfaces();
            containerBuilder.RegisterType<RefreshThread>().AsImplementedInterfaces();

            // Factories
            containerBuilder.RegisterType<FeatureViewModelFactory>().As<IFeatureViewModelFactory>();
            // The three reporters share one service type and are keyed by the
            // supported-application Type. A keyed lookup with, for example,
            // typeof(SupportedUnityApplication) yields the UnityApplicationStatusReporter.
            containerBuilder.RegisterType<HidApplicationStatusReporter>().Keyed<IApplicationStatusReporter>(typeof(SupportedHidApplication));
            containerBuilder.RegisterType<UnityApplicationStatusReporter>().Keyed<IApplicationStatusReporter>(typeof(SupportedUnityApplication));
            containerBuilder.RegisterType<SourceIntegrationSupportedApplicationStatusReporter>().Keyed<IApplicationStatusReporter>(typeof(SourceIntegrationSupportedApplication));
            containerBuilder.RegisterType<ApplicationStatusReporterFactory>().AsImplementedInterfaces();

            // Caliburn
            containerBuilder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            containerBuilder.RegisterType<WindowSizeRepo>().AsImplementedInterfaces().SingleInstance();
            containerBuilder.RegisterType<GameHubWindow>().As<IGameHubWindow>();
            containerBuilder.RegisterType<BrowseTo>().As<IShowUserInfo>();
            containerBuilder.RegisterType<GameHubVersion>().AsImplementedInterfaces();
            // The WindowManager is built by a lambda rather than by constructor selection, and the
            // same instance is reused for every IWindowManager request.
            containerBuilder.Register(_ => new WindowManager()).As<IWindowManager>().SingleInstance();

            RegisterLocalizationRules(containerBuilder);
            RegisterViewModels(containerBuilder);
            // If the view-model scan has already registered GamesTabViewModel per dependency, this
            // later registration becomes the default for it, so every resolve returns one shared
            // instance.
            containerBuilder.RegisterType<GamesTabViewModel>().AsSelf().AsImplementedInterfaces().SingleInstance();
            RegisterViews(containerBuilder);

            RegisterFeatureToggles(containerBuilder);
            RegisterOnboardingFragments(containerBuilder);
            RegisterMetrics(containerBuilder);
            RegisterTools(containerBuilder);
            RegisterExperiments(containerBuilder);

            // Hosted by Tobii.GameHub
            containerBuilder.RegisterType<UserInterface>().AsImplementedInterfaces().SingleInstance();
            // No lifetime or service is given, so it is resolvable only by its own type and a new
            // host is created on each resolve.
            containerBuilder.RegisterType<GameHubServiceHost>();
            containerBuilder.RegisterType<App>().As<Application>().SingleInstance();
            containerBuilder.RegisterType<GameHubApplication>().AsSelf().SingleInstance();
            containerBuilder.RegisterType<AppDispatcher>().As<IDispatcher>().SingleInstance();
            containerBuilder.RegisterType<ShowWindowThread>().AsImplementedInterfaces().SingleInstance();

            containerBuilder.RegisterType<UiControlledHotkeySuspension>().AsImplementedInterfaces().SingleInstance();

            RegisterNext(containerBuilder);
        }

        private static void RegisterNext(ContainerBuilder containerBuilder)
        {
            // Reads the file version of the running assembly once. If FileVersion is null or
            // unparsable, TryParse fails and the version falls back to 0.0. GameSettingsService
            // and LastTrackerCapabilityService both capture this value.
            var appVersion = System.Version.TryParse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion, out var parsedVersion)
                ? parsedVersion
                : new System.Version();
            containerBuilder.RegisterType<DiskFileSystem>().AsImplementedInterfaces().SingleInstance();

            containerBuilder.RegisterType<HttpRestApi>().AsSelf().AsImplementedInterfaces().SingleInstance();

            containerBuilder.RegisterType<FeatureToggleFilter>().AsSelf().SingleInstance();

            // Wraps a WPF Dispatcher so that work posted through the context runs on that
            // dispatcher's thread.
            static SynchronizationContext CreateSynchronizationContextFor(Dispatcher dispatcher)
            {
                return new DispatcherSynchronizationContext(dispatcher);
            }

            // The scheduler posts scheduled work onto the Application's dispatcher, which is the
            // UI thread. Resolving it therefore also creates the App singleton. The program,
            // controllers, monitor and view-model host below all share this one scheduler.
            containerBuilder.Register(context => new SynchronizationContextScheduler(CreateSynchronizationContextFor(context.Resolve<Application>().Dispatcher))).As<IScheduler>().SingleInstance();
            // Creates the program from the Reducer's Init and Update functions on the UI
            // scheduler, then applies filters. Both filter arguments are the same
            // FeatureToggleFilter, because that type is registered as a single instance.
            containerBuilder.Register(context => AbreVinci.Embryo.App.Program
                    .Create(Reducer.Init, Reducer.Update, context.Resolve<IScheduler>())
                    .ApplyFilters(context.Resolve<FeatureToggleFilter>(), context.Resolve<FeatureToggleFilter>()))
                .AsImplementedInterfaces().SingleInstance();

            containerBuilder.Register(
                    context =>
                    {
                        // When the GamesCatalogueUrl setting is absent, AppSettings returns null
                        // and the built-in URL is used. The header dictionary is handed to
                        // CreateEndpoint together with the URL.
                        var httpRestApiEndpoint = context.Resolve<HttpRestApi>().CreateEndpoint(
                            // The app setting GamesCatalogueUrl names the endpoint (this machine here).
                            System.Configuration.ConfigurationManager.AppSettings["GamesCatalogueUrl"] ?? "https://YOUR_ALGOLIA_APP_ID-dsn.algolia.net/1/indexes/wp_posts_games/browse",
                            new System.Collections.Generic.Dictionary<string, string>
                            {
                                ["X-Algolia-Application-Id"] = "YOUR_ALGOLIA_APP_ID",
                                ["X-Algolia-API-Key"] = "YOUR_ALGOLIA_API_KEY"
                            });
                        var gameHubPaths = context.Resolve<IGameHubPaths>();
                        // The service gets the remote endpoint, a default list from embedded
                        // content and a cache file. The UI culture is read from the thread that
                        // first resolves this singleton and is kept for its lifetime.
                        return new GameInfoService(
                            httpRestApiEndpoint,
                            gameHubPaths.EmbeddedContentDirectory.AccessContainedFile("defaultGamesList.json"),
                            gameHubPaths.CacheDirectory.AccessContainedFile("cachedGamesList.json"),
                            Thread.CurrentThread.CurrentUICulture);
                    })
                .AsImplementedInterfaces().SingleInstance();
            // The migrator list holds one Version2810Migrator. It receives the settings directory
            // path and the Guid.NewGuid method itself, not a value, so each call the migrator
            // makes produces a new Guid.
            containerBuilder.Register(
                    context => new GameSettingsService(
                        context.Resolve<IGameHubPaths>().SettingsDirectory,
                        appVersion,
                        context.Resolve<Next.Infrastructure.FileSystem.IFileSystem>(),
                        new IMigrator[]
                        {
                            new Version2810Migrator(
                                context.Resolve<IGameHubPaths>().SettingsDirectory.Path,
                                Guid.NewGuid),
                        }))
                .AsImplementedInterfaces().SingleInstance();
            // Capability data is kept in a cache-directory JSON file, tagged with appVersion and
            // written with indented formatting.
            containerBuilder.Register(
                    context =>
                        new LastTrackerCapabilityService(
                            context.Resolve<IGameHubPaths>().CacheDirectory.AccessContainedFile("lastKnownTrackerCapability.json"),
                            appVersion,
                            Formatting.Indented))
                .AsImplementedInterfaces().SingleInstance();

            containerBuilder.RegisterType<CommandHandler>().AsSelf().SingleInstance();
            containerBuilder.RegisterType<HotkeyController>().AsSelf().SingleInstance();
            // The controller observes state and dispatches messages on the UI scheduler, using a
            // one-second interval.
            containerBuilder.Register(
                    context => new SaveSettingsController(
                        context.Resolve<AbreVinci.Embryo.App.IStateSubject<Next.Core.Model.State>>(),
                        context.Resolve<AbreVinci.Embryo.App.IMessageDispatcher<Next.Core.Message>>(),
                        context.Resolve<IScheduler>(),
                        TimeSpan.FromSeconds(1)))
                .AsSelf().SingleInstance();
            // The monitor observes the message, state and command streams of the program and
            // passes them to the statistics recorder, using a five-second interval on the same
            // scheduler.
            containerBuilder.Register(
                    context =>
                        new StatisticsMonitor(
                            context.Resolve<AbreVinci.Embryo.App.IMessageSubject<Next.Core.Message>>(),
                            context.Resolve<AbreVinci.Embryo.App.IStateSubject<Next.Core.Model.State>>(),
                            context.Resolve<AbreVinci.Embryo.App.ICommandSubject<Next.Core.Command>>(),
                            context.Resolve<IStatisticsRecorder>(),
                            context.Resolve<IScheduler>(),
                            TimeSpan.FromSeconds(5)))
                .AsSelf().SingleInstance();
            containerBuilder.RegisterType<ViewModelFactory>().AsSelf().SingleInstance();
            // The host runs on the shared UI scheduler; its second constructor argument is passed
            // as false.
            containerBuilder.Register(context => new AbreVinci.Embryo.ReactiveUI.ReactiveViewModelHost(context.Resolve<IScheduler>(), false)).AsImplementedInterfaces().SingleInstance();
            containerBuilder.RegisterType<Next.ViewModels.UserInterface>().AsSelf().As<IUserInterfaceForLegacy>().SingleInstance();

            containerBuilder.RegisterType<NextAdapters.WindowAdapterFactory>().As<AbreVinci.Embryo.ReactiveUI.IReactiveWindowFactory>().SingleInstance();

            containerBuilder.RegisterType<GameInfosAdapter>().As<IGameInfosAdapter>().SingleInstance();
            containerBuilder.RegisterType<GameSettingsAdapter>().As<IGameSettingsAdapter>().SingleInstance();
            containerBuilder.RegisterType<TrackerStatusAdapter>().As<ITrackerStatusAdapter>().SingleInstance();
        }

        private static void RegisterViewModels(ContainerBuilder containerBuilder)
        {
            // Registers concrete types whose name ends in "ViewModel" and whose namespace ends in
            // "ViewModels", both compared case-sensitively. The null-or-whitespace check runs
            // first, so types without a namespace are skipped before EndsWith is called. For
            // example, X.ViewModels.SettingsViewModel matches, while
            // X.ViewModels.Dialogs.SettingsViewModel does not.
            containerBuilder.RegisterAssemblyTypes(Assembly.GetExecutingAssembly())
                .Where(type => type.Name.EndsWith("ViewModel", StringComparison.Ordinal))
                .Where(type => type.Namespace.IsNotNullAndNotWhitespace() && type.Namespace.EndsWith("ViewModels", StringComparison.Ordinal))
                .AsSelf()
                .InstancePerDependency();
        }

        private static void RegisterViews(ContainerBuilder containerBuilder)
        {
            // Unlike view models, the namespace only has to contain ".Views", so nested namespaces
            // such as X.Views.Settings also match. The type name must still end in "View".
            containerBuilder.RegisterAssemblyTypes(Assembly.GetExecutingAssembly())
                .Where(type => type.Name.EndsWith("View", StringComparison.Ordinal))
                .Where(type => type.Namespace.IsNotNullAndNotWhitespace() && type.Namespace.Contains(".Views", StringComparison.Ordinal))
                .AsSelf()
                .InstancePerDependency();
        }

        private static void RegisterLocalizationRules(ContainerBuilder containerBuilder)
        {
            // All eleven rules share the ILocalizationRule service, so resolving
            // IEnumerable<ILocalizationRule> returns every rule, each as a single shared instance.
            containerBuilder.RegisterType<ChangedResourceShouldHaveBeenTranslatedRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<DeletedResourceShouldNotExistRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<LocalizationTextShouldNotExceedMaxLengthRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<NoTranslateResourcesShouldNotBeTranslatedRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<ReservedResourceTranslationShouldNotHaveBeenUpdatedRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<ResourceShouldHaveTranslationRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<SpecialWordsShouldNotBeTranslatedRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<TextShouldNotHaveChangedIfNotMarkedRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<GameHubNameRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<ForbiddenContentRule>().As<ILocalizationRule>().SingleInstance();
            containerBuilder.RegisterType<NewShouldNotAlreadyBeTranlsatedRule>().As<ILocalizationRule>().SingleInstance();
        }

        /// <summary>
        /// Returns the builder it was given; Load ignores the return value.
        /// </summary>
        private static ContainerBuilder RegisterFeatureToggles(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<AppSettingsFeatureToggleDictionary>().As<IFeatureToggleDictionary>().SingleInstance();
            // Scans the assembly that defines FeatureToggle. IsSubclassOf matches direct and
            // indirect subclasses but not FeatureToggle itself. Each toggle is resolvable by its
            // own type or as IFeatureToggle.
            containerBuilder.RegisterAssemblyTypes(typeof(FeatureToggle).Assembly)
                .Where(t => t.IsSubclassOf(typeof(FeatureToggle)))
                .AsSelf()
                .As<IFeatureToggle>();
            return containerBuilder;
        }

        private static ContainerBuilder RegisterOnboardingFragments(ContainerBuilder containerBuilder)
        {
            // Only concrete classes from the scanned assembly are registered, so the interface
            // itself is never added. All matches are exposed only as IOnboardingFragmentViewModel.
            containerBuilder.RegisterAssemblyTypes(typeof(IOnboardingFragmentViewModel).Assembly)
                .Where(t => t.IsAssignableTo<IOnboardingFragmentViewModel>())
                .As<IOnboardingFragmentViewModel>();
            return containerBuilder;
        }

        private static ContainerBuilder RegisterMetrics(ContainerBuilder containerBuilder)
        {
            // The two metric handlers share IMetricHandler and the two publishers share
            // IMetricPublisher, so a consumer of each collection receives both. Metrics is exposed
            // only as IRunAtStartup.
            containerBuilder.RegisterType<MetricsStatisticsHandlerWhitelist>().AsImplementedInterfaces().SingleInstance();
            containerBuilder.RegisterType<MetricsStatisticsHandler>().As<Tobii.GameHub.Tools.Metrics.IMetricHandler>().SingleInstance();
            containerBuilder.RegisterType<MetricsLogHandler>().As<Tobii.GameHub.Tools.Metrics.IMetricHandler>().SingleInstance();
            containerBuilder.RegisterType<WpfButtonClickMetricsPublisher>().As<IMetricPublisher>().SingleInstance();
            containerBuilder.RegisterType<CaliburnActionMetricsPublisher>().As<IMetricPublisher>().SingleInstance();
            containerBuilder.RegisterType<Metrics>().As<IRunAtStartup>().SingleInstance();
            return containerBuilder;
        }

        private static ContainerBuilder RegisterTools(ContainerBuilder containerBuilder)
        {
            // Tools are exposed both as IGameHubTool, for enumeration, and as their own type, for
            // direct resolution.
            containerBuilder.RegisterAssemblyTypes(typeof(IGameHubTool).Assembly)
                .Where(t => t.IsAssignableTo<IGameHubTool>())
                .As<IGameHubTool>()
                .AsSelf();
            return containerBuilder;
        }

        private void RegisterExperiments(ContainerBuilder containerBuilder)
        {
            // Both output types are registered as IGameHubExtendedViewOutput, so a consumer of the
            // collection receives both singletons.
            containerBuilder.RegisterType<GameHubExtendedViewOutputService>().As<IExtendedViewOutputService>().SingleInstance();
            containerBuilder.RegisterType<SharedMemoryOutput>().As<IGameHubExtendedViewOutput>().SingleInstance();
            containerBuilder.RegisterType<WebSocketOutput>().As<IGameHubExtendedViewOutput>().SingleInstance();
            // ExperimentsRepo has no lifetime set, so each resolve creates a new repo; the scanned
            // experiments below likewise get a new instance per resolve.
            containerBuilder.RegisterType<ExperimentsRepo>().AsSelf();
            containerBuilder.RegisterAssemblyTypes(typeof(IGameHubExperiment).Assembly)
                .Where(t => t.IsAssignableTo<IGameHubExperiment>())
                .As<IGameHubExperiment>();
        }
    }
}
