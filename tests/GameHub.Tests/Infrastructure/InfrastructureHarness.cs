using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AbreVinci.Embryo.App;
using Autofac;
using Newtonsoft.Json;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.FeatureToggles;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Next.App.Migration;
using Tobii.GameHub.Next.App.Services;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.FileSystem;
using Tobii.GameHub.Next.Infrastructure.FileSystem.Disk;
using Tobii.GameHub.Next.Infrastructure.FileSystem.EmbeddedResource;
using Tobii.GameHub.Tests.Domain;
using Tobii.GameHub.Tests.Next;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Squirrel.Net;
using Tobii.Gaming.Squirrel.Net.Internal;

namespace Tobii.GameHub.Tests.Infrastructure
{
    /// <summary>
    /// The modules as the app's entry point registers them (infrastructure, domain, games), with test
    /// registrations for what the app module provides (paths, toggles, the state store and its command
    /// handler over a temp folder, the adapters, the UI's hotkey suspension). The tracker and gamepad
    /// stand-ins read the temp files the tests write; registry values are removed again.
    /// </summary>
    internal sealed class InfrastructureHarness : IDisposable
    {
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        public readonly string Root = Path.Combine(Path.GetTempPath(), "infra-" + Path.GetRandomFileName());
        public readonly FakeLogger Log = new();
        public readonly Suspension HotkeySuspension = new();
        public readonly IProgram<State, Message, Command> Program;
        private readonly EventLoopScheduler _scheduler = new();
        private readonly string _homeMono = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono");
        private readonly bool _homeMonoExisted;
        private readonly List<string> _machineKeys = new();
        private IContainer _container;
        private IDisposable _commandHandler;

        static InfrastructureHarness()
        {
            // Mono keeps HKEY_LOCAL_MACHINE where this names, read once per process.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "gamehub-tests-registry"));
        }

        public InfrastructureHarness()
        {
            _homeMonoExisted = Directory.Exists(_homeMono);
            Directory.CreateDirectory(Path.Combine(Root, "mods"));
            Program = AbreVinci.Embryo.App.Program
                .Create(Reducer.Init, Reducer.Update, _scheduler)
                .ApplyFilters(PassAll.Instance, PassAll.Instance);
        }

        public IContainer Container => _container ??= Build();

        public T Resolve<T>() => Container.Resolve<T>();

        public State WaitFor(Func<State, bool> until) => Program.States.Where(until).FirstAsync().Timeout(Wait).Wait();

        /// <summary>Writes a stand-in input file and points the environment variable at it.</summary>
        public string StandIn(string variable, params string[] lines)
        {
            var path = Path.Combine(Root, variable + ".txt");
            System.IO.File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable(variable, path);
            return path;
        }

        public string File(string content, params string[] parts)
        {
            var path = Path.Combine(new[] { Root }.Concat(parts).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        /// <summary>Sets HKEY_LOCAL_MACHINE values under a key that is deleted on dispose.</summary>
        public void Registry(string key, params (string Name, object Value)[] values)
        {
            using (var created = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
                foreach (var (name, value) in values)
                    created.SetValue(name, value);
            _machineKeys.Add(key);
        }

        public static void Eventually(Func<bool> condition, string what)
        {
            var deadline = DateTime.UtcNow + Wait;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) throw new TimeoutException(what);
                System.Threading.Thread.Sleep(20);
            }
        }

        private IContainer Build()
        {
            var fileSystem = new DiskFileSystem();
            var cache = fileSystem.AccessDirectory(Path.Combine(Root, "cache"));
            var settings = fileSystem.AccessDirectory(Path.Combine(Root, "Settings"));
            var appVersion = new Version(3, 0, 0, 0);
            _commandHandler = new CommandHandler(Program.Commands, Program.DispatchMessage,
                new GameInfoService(new FakeEndpoint(),
                    new EmbeddedResourceFileSystem(typeof(IFileSystem).Assembly, "Tobii.GameHub.Next").AccessDirectory("Content").AccessContainedFile("defaultGamesList.json"),
                    cache.AccessContainedFile("cachedGamesList.json"), CultureInfo.InvariantCulture),
                new GameSettingsService(settings, appVersion, fileSystem, new Version2810Migrator(settings.Path, Guid.NewGuid)),
                new LastTrackerCapabilityService(cache.AccessContainedFile("lastKnownTrackerCapability.json"), appVersion, Formatting.Indented),
                _scheduler);

            var builder = new ContainerBuilder();
            // What the entry point registers before the modules.
            builder.RegisterInstance(Log).As<ILogger>();
            builder.RegisterInstance(new InstallationApi(() => new Squirrel.UpdateManager(Root), Log, "GameHub.exe", new string[0], _ => { }, _ => Task.CompletedTask))
                .As<IInstallationApi>();
            builder.RegisterModule<Tobii.GameHub.Infrastructure.AutofacModule>();
            builder.RegisterModule<Tobii.GameHub.Domain.AutofacModule>();
            builder.RegisterModule<Tobii.GameHub.Games.AutofacModule>();
            // What the app module provides.
            builder.RegisterInstance(new Paths(this, cache, settings)).As<IGameHubPaths>();
            builder.RegisterInstance(fileSystem).AsImplementedInterfaces();
            builder.RegisterInstance(new NoToggles()).As<IFeatureToggleDictionary>();
            builder.RegisterAssemblyTypes(typeof(FeatureToggle).Assembly).Where(t => t.IsSubclassOf(typeof(FeatureToggle))).AsSelf().As<IFeatureToggle>();
            builder.RegisterInstance(Program).AsImplementedInterfaces();
            builder.RegisterInstance(HotkeySuspension).As<IHotkeySuspension>();
            builder.RegisterType<GameInfosAdapter>().As<IGameInfosAdapter>().SingleInstance();
            builder.RegisterType<GameSettingsAdapter>().As<IGameSettingsAdapter>().SingleInstance();
            builder.RegisterType<TrackerStatusAdapter>().As<ITrackerStatusAdapter>().SingleInstance();
            return builder.Build();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", null);
            Environment.SetEnvironmentVariable("XINPUT_STANDIN", null);
            _container?.Dispose();
            _commandHandler?.Dispose();
            _scheduler.Dispose();
            foreach (var key in _machineKeys)
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(key, false);
            if (!_homeMonoExisted && Directory.Exists(_homeMono))
                Directory.Delete(_homeMono, true);
            Directory.Delete(Root, true);
        }

        /// <summary>The app's text-box focus suspension (WPF) as a switch.</summary>
        internal sealed class Suspension : IHotkeySuspension
        {
            public bool AreHotkeysSuspended { get; set; }
        }

        private sealed class Paths : IGameHubPaths
        {
            private readonly InfrastructureHarness _harness;

            public Paths(InfrastructureHarness harness, IDirectoryAccessor cache, IDirectoryAccessor settings)
            {
                _harness = harness;
                CacheDirectory = cache;
                SettingsDirectory = settings;
            }

            public IDirectoryAccessor CacheDirectory { get; }
            public IDirectoryAccessor SettingsDirectory { get; }
            public IReadOnlyDirectoryAccessor EmbeddedContentDirectory => null;
            public string UnityGameModsDirectoryPath => Path.Combine(_harness.Root, "mods");
            public string FreeTrackDirectoryPath => Path.Combine(_harness.Root, "freetrack");
        }

        private sealed class NoToggles : IFeatureToggleDictionary
        {
            public string GetValueForKey(string key) => null;
        }
    }
}
