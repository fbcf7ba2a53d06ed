extern alias app;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using Tobii.GameHub.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.GameHub.Tests.Next;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.IpcEvents;
using Tobii.Gaming.Squirrel.Net;
using Tobii.Gaming.Squirrel.Net.Internal;
using AppModule = app::Tobii.GameHub.AutofacModule;
using IDispatcher = app::Tobii.GameHub.IDispatcher;
using IShowUserInfo = app::Tobii.GameHub.Services.IShowUserInfo;

namespace Tobii.GameHub.Tests.App
{
    /// <summary>
    /// The desktop app's container as EntryPoint.RegisterAutofacModules builds it: the
    /// infrastructure, domain and games modules, then 017's AutofacModule. Its Load can't be
    /// compiled under Mono (it names the WPF App and Application types), so its registration
    /// methods that don't scan 017's assembly are called as they are, and the rest of Load is
    /// repeated here (LoadLines) without App, GameHubApplication and UiControlledHotkeySuspension
    /// (WPF types).
    /// Test registrations follow for the host: temp paths, the UI thread (an event loop), the
    /// window manager (it shows nothing), the browser launcher (a recorder), the statistics upload
    /// and toggles.
    /// </summary>
    internal sealed class AppHarness : Harness
    {
        public readonly FakeStatisticsRecorder Statistics = new();
        public readonly Links Browser = new();
        public readonly EventLoopScheduler Ui = new();
        public readonly ShowApplicationEvent ShowEvent = new(Guid.NewGuid());
        private readonly string[] _arguments;
        private IContainer _container;

        public AppHarness(params string[] arguments) : base("app-")
        {
            // The installed app (the update stand-in's root): version 1.0.0, shortcuts under it.
            Directory.CreateDirectory(Path.Combine(Root, "app-1.0.0"));
            Environment.SetEnvironmentVariable("SQUIRREL_STANDIN_ROOT", Root);
            _arguments = arguments;
        }

        public IContainer Container => _container ??= Build();

        public T Resolve<T>() => Container.Resolve<T>();

        public State WaitFor(Func<State, bool> until) =>
            Resolve<AbreVinci.Embryo.App.IStateSubject<State>>().States.Where(until).FirstAsync().Timeout(Wait).Wait();

        private IContainer Build()
        {
            var builder = new ContainerBuilder();
            // What EntryPoint.Main registers before the modules.
            builder.RegisterInstance(Log).As<ILogger>().SingleInstance();
            builder.RegisterInstance(new InstallationApi(() => new Squirrel.UpdateManager(Path.Combine(Root, "feed")), Log, "GameHub.exe", _arguments, _ => { }, _ => Task.CompletedTask))
                .As<IInstallationApi>().SingleInstance();
            builder.RegisterInstance(ShowEvent).AsSelf().SingleInstance();
            builder.RegisterModule<Tobii.GameHub.Infrastructure.AutofacModule>();
            builder.RegisterModule<Tobii.GameHub.Domain.AutofacModule>();
            builder.RegisterModule<Tobii.GameHub.Games.AutofacModule>();
            LoadLines(builder);

            // The host: temp folders, the UI thread, windows, the web browser, the statistics upload.
            RegisterHost(builder);
            builder.RegisterInstance(Ui).As<IScheduler>();
            builder.RegisterInstance(new UiThread(Ui)).As<IDispatcher>();
            builder.RegisterInstance(new Windows()).As<IWindowManager>();
            builder.RegisterInstance(Browser).As<IShowUserInfo>();
            builder.RegisterInstance(Statistics).As<IStatisticsRecorder>();
            builder.RegisterInstance(new Suspension()).As<Tobii.GameHub.Infrastructure.Input.Hotkeys.IHotkeySuspension>();
            return builder.Build();
        }

        /// <summary>
        /// What GameHubApplication.OnStartup does: the store's command handler and controllers
        /// from the container's factories, then every start-up task but those that need WPF
        /// (UserInterface and GamesTabViewModel build windows and lists, Metrics hooks button clicks).
        /// </summary>
        public void Start()
        {
            var program = Resolve<AbreVinci.Embryo.App.IProgram<State, Tobii.GameHub.Next.Core.Message, Tobii.GameHub.Next.Core.Command>>();
            Resolve<Func<IObservable<Tobii.GameHub.Next.Core.Command>, Action<Tobii.GameHub.Next.Core.Message>, Tobii.GameHub.Next.Core.CommandHandler>>()(program.Commands, program.DispatchMessage);
            Resolve<Func<Tobii.GameHub.Next.App.Controllers.HotkeyController>>()();
            Resolve<Func<Tobii.GameHub.Next.App.Controllers.SaveSettingsController>>()();
            Resolve<Func<Tobii.GameHub.Next.App.Statistics.StatisticsMonitor>>()();
            foreach (var registration in Container.ComponentRegistry.RegistrationsFor(new Autofac.Core.TypedService(typeof(IRunAtStartup))))
                if (!NeedWpf.Contains(registration.Activator.LimitType))
                    ((IRunAtStartup)Container.ResolveComponent(registration, Enumerable.Empty<Autofac.Core.Parameter>())).Run();
        }

        private static readonly Type[] NeedWpf =
        {
            typeof(app::Tobii.GameHub.UserInterface), typeof(app::Tobii.GameHub.ViewModels.GamesTabViewModel), typeof(app::Tobii.GameHub.Tools.Metrics.Metrics),
        };

        /// <summary>What the games tab runs at start-up and on "scan for games".</summary>
        public void Scan() => Resolve<Tobii.GameHub.Domain.Interfaces.ISupportedApplicationRepository>().RefreshAsync().Wait(Wait);

        public T StartUpTask<T>() => (T)Container.ResolveComponent(
            Container.ComponentRegistry.RegistrationsFor(new Autofac.Core.TypedService(typeof(IRunAtStartup))).Single(r => r.Activator.LimitType == typeof(T)),
            Enumerable.Empty<Autofac.Core.Parameter>());

        /// <summary>Records the messages of type T published on the app's event aggregator.</summary>
        public List<T> Published<T>()
        {
            var handler = new Recorder<T>();
            Resolve<IEventAggregator>().Subscribe(handler);
            _recorders.Add(handler);
            return handler.Received;
        }

        private readonly List<object> _recorders = new();

        private sealed class Recorder<T> : IHandle<T>
        {
            public readonly List<T> Received = new();
            public void Handle(T message) { lock (Received) Received.Add(message); }
        }

        /// <summary>017's AutofacModule.Load, line by line, with its own registration methods.</summary>
        private static void LoadLines(ContainerBuilder b)
        {
            b.RegisterModule<Autofac.Extras.AttributeMetadata.AttributedMetadataModule>();
            b.RegisterType<app::Tobii.GameHub.GameHubPaths>().AsImplementedInterfaces();
            b.RegisterType<app::Tobii.GameHub.RefreshThread>().AsImplementedInterfaces();
            b.RegisterType<app::Tobii.GameHub.FeatureViewModelFactory>().As<app::Tobii.GameHub.IFeatureViewModelFactory>();
            b.RegisterType<app::Tobii.GameHub.ApplicationStatusCheck.HidApplicationStatusReporter>().Keyed<app::Tobii.GameHub.ApplicationStatusCheck.IApplicationStatusReporter>(typeof(Tobii.GameHub.Domain.SupportedHid.SupportedHidApplication));
            b.RegisterType<app::Tobii.GameHub.ApplicationStatusCheck.UnityApplicationStatusReporter>().Keyed<app::Tobii.GameHub.ApplicationStatusCheck.IApplicationStatusReporter>(typeof(Tobii.GameHub.Domain.SupportedUnity.SupportedUnityApplication));
            b.RegisterType<app::Tobii.GameHub.ApplicationStatusCheck.SourceIntegrationSupportedApplicationStatusReporter>().Keyed<app::Tobii.GameHub.ApplicationStatusCheck.IApplicationStatusReporter>(typeof(Tobii.GameHub.Domain.SourceIntegrationSupportedApplication));
            b.RegisterType<app::Tobii.GameHub.ApplicationStatusCheck.ApplicationStatusReporterFactory>().AsImplementedInterfaces();
            b.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            b.RegisterType<app::Tobii.GameHub.WindowSizeRepo>().AsImplementedInterfaces().SingleInstance();
            b.RegisterType<app::Tobii.GameHub.GameHubWindow>().As<app::Tobii.GameHub.IGameHubWindow>();
            b.RegisterType<app::Tobii.GameHub.Services.BrowseTo>().As<IShowUserInfo>();
            b.RegisterType<app::Tobii.GameHub.Services.GameHubVersion>().AsImplementedInterfaces();
            b.Register(_ => new WindowManager()).As<IWindowManager>().SingleInstance();
            Call("RegisterLocalizationRules", b);
            // RegisterViewModels
            Scan(b).Where(type => type.Name.EndsWith("ViewModel", StringComparison.Ordinal))
                .Where(type => type.Namespace != null && type.Namespace.EndsWith("ViewModels", StringComparison.Ordinal))
                .AsSelf().InstancePerDependency();
            b.RegisterType<app::Tobii.GameHub.ViewModels.GamesTabViewModel>().AsSelf().AsImplementedInterfaces().SingleInstance();
            // RegisterViews: every view is a WPF type, none loads.
            Call("RegisterFeatureToggles", b);
            // RegisterOnboardingFragments
            Scan(b).Where(t => t.IsAssignableTo<app::Tobii.GameHub.ViewModels.IOnboardingFragmentViewModel>()).As<app::Tobii.GameHub.ViewModels.IOnboardingFragmentViewModel>();
            Call("RegisterMetrics", b);
            // RegisterTools
            Scan(b).Where(t => t.IsAssignableTo<app::Tobii.GameHub.ViewModels.IGameHubTool>()).As<app::Tobii.GameHub.ViewModels.IGameHubTool>().AsSelf();
            // RegisterExperiments
            b.RegisterType<app::Tobii.GameHub.Experimental.ExtendedViewAPI.GameHubExtendedViewOutputService>().As<app::Tobii.GameHub.Experimental.ExtendedViewAPI.IExtendedViewOutputService>().SingleInstance();
            b.RegisterType<app::Tobii.GameHub.Experimental.ExtendedViewAPI.SharedMemoryOutput>().As<app::Tobii.GameHub.Experimental.ExtendedViewAPI.IGameHubExtendedViewOutput>().SingleInstance();
            b.RegisterType<app::Tobii.GameHub.Experimental.ExtendedViewAPI.WebSocketOutput>().As<app::Tobii.GameHub.Experimental.ExtendedViewAPI.IGameHubExtendedViewOutput>().SingleInstance();
            b.RegisterType<app::Tobii.GameHub.Experimental.ExperimentsRepo>().AsSelf();
            Scan(b).Where(t => t.IsAssignableTo<app::Tobii.GameHub.Experimental.IGameHubExperiment>()).As<app::Tobii.GameHub.Experimental.IGameHubExperiment>();
            b.RegisterType<app::Tobii.GameHub.UserInterface>().AsImplementedInterfaces().SingleInstance();
            b.RegisterType<app::Tobii.GameHub.GameHubServiceHost>();
            b.RegisterType<app::Tobii.GameHub.AppDispatcher>().As<IDispatcher>().SingleInstance();
            b.RegisterType<app::Tobii.GameHub.ShowWindowThread>().AsImplementedInterfaces().SingleInstance();
            Call("RegisterNext", b);
        }

        /// <summary>
        /// RegisterAssemblyTypes over 017's assembly: Autofac skips the types that fail to load,
        /// but Mono reads Assembly.DefinedTypes lazily, so the failure escapes Autofac's catch; the
        /// types that load (not the WPF ones) are scanned with the same predicates instead.
        /// </summary>
        private static Autofac.Builder.IRegistrationBuilder<object, Autofac.Features.Scanning.ScanningActivatorData, Autofac.Builder.DynamicRegistrationStyle> Scan(ContainerBuilder b) =>
            b.RegisterTypes(LoadableTypes.Value);

        private static readonly Lazy<Type[]> LoadableTypes = new(() =>
        {
            Type[] types;
            try { types = typeof(AppModule).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.Where(Loads).ToArray();
        });

        /// <summary>Asking what a type implements loads it; a type built on WPF fails to.</summary>
        private static bool Loads(Type type)
        {
            try { _ = typeof(IDisposable).IsAssignableFrom(type); return true; }
            catch (TypeLoadException) { return false; }
            catch (FileNotFoundException) { return false; }
        }

        private static void Call(string method, ContainerBuilder builder) =>
            typeof(AppModule).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .Invoke(new AppModule(), new object[] { builder });

        public override void Dispose()
        {
            _container?.Dispose();
            Environment.SetEnvironmentVariable("SQUIRREL_STANDIN_ROOT", null);
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\SyraVio", false);
            Ui.Dispose();
            ShowEvent.Dispose();
            base.Dispose();
        }

        /// <summary>The dialogs and windows the app asks for: none is shown.</summary>
        private sealed class Windows : IWindowManager
        {
            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null) => true;
            public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null) { }
        }

        /// <summary>The pages the app opened in the user's browser.</summary>
        internal sealed class Links : IShowUserInfo
        {
            public readonly List<string> Opened = new();
            public void Show(string url) { lock (Opened) Opened.Add(url); }
        }

        private sealed class UiThread : IDispatcher
        {
            private readonly IScheduler _ui;
            public UiThread(IScheduler ui) => _ui = ui;
            public void BeginInvoke(Action method, params object[] args) => _ui.Schedule(method);
            public void Invoke(Action method) => method();
            public void Invoke(Action method, params object[] args) => method();
        }

        private sealed class Suspension : Tobii.GameHub.Infrastructure.Input.Hotkeys.IHotkeySuspension
        {
            public bool AreHotkeysSuspended => false;
        }
    }
}
