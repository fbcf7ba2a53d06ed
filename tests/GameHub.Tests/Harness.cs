using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Security.Cryptography;
using System.Threading;
using AbreVinci.Embryo.App;
using Autofac;
using Newtonsoft.Json;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.FeatureToggles;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Next.App.Migration;
using Tobii.GameHub.Next.App.Services;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.FileSystem;
using Tobii.GameHub.Next.Infrastructure.FileSystem.Disk;
using Tobii.GameHub.Next.Infrastructure.FileSystem.EmbeddedResource;
using Tobii.GameHub.Next.Infrastructure.RestApi;
using Tobii.GameHub.Tests.Domain;
using Tobii.GameHub.Tests.Next;

namespace Tobii.GameHub.Tests
{
    /// <summary>
    /// What the containers the tests build share: the app's folders under a temp root, the feature
    /// toggles the test sets, and the state store as the app module wires it. The root, the
    /// HKEY_LOCAL_MACHINE keys a test sets, and what Mono adds under the home folder for
    /// HKEY_CURRENT_USER (where the FreeTrack output writes its client path) are removed on dispose.
    /// </summary>
    internal abstract class Harness : IDisposable
    {
        /// <summary>
        /// Bounds both Eventually and the tests' task waits.
        /// </summary>
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Read-only and shared by every harness instance; it points at the Content folder embedded
        /// in the assembly that defines IFileSystem.
        /// </summary>
        private static readonly IReadOnlyDirectoryAccessor EmbeddedContent =
            new EmbeddedResourceFileSystem(typeof(IFileSystem).Assembly, "Tobii.GameHub.Next").AccessDirectory("Content");

        public readonly string Root;
        public readonly FakeLogger Log = new();
        public readonly Dictionary<string, string> Toggles = new();
        protected readonly DiskFileSystem FileSystem = new();
        private readonly List<string> _machineKeys = new();
        private readonly List<string> _shipped = new();
        private readonly string _homeMono = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono");
        /// <summary>
        /// These two flags are captured before the test runs, so dispose removes only what the test
        /// itself created.
        /// </summary>
        private readonly bool _homeMonoExisted;
        private readonly bool _freeTrackKeyExisted;

        protected Harness(string prefix)
        {
            Root = Path.Combine(Path.GetTempPath(), prefix + Path.GetRandomFileName());
            FreeTrackPath = Path.Combine(Root, "freetrack");
            _homeMonoExisted = Directory.Exists(_homeMono);
            // OpenSubKey returns null when the key is absent.
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Freetrack"))
                _freeTrackKeyExisted = key != null;
            // Creating the mods folder also creates the root.
            Directory.CreateDirectory(ModsPath);
        }

        public string ModsPath => Path.Combine(Root, "mods");
        public string FreeTrackPath { get; set; }

        public string Dir(params string[] parts)
        {
            // Parts are joined with Path.Combine, so a rooted part discards everything before it,
            // root included.
            var path = Path.Combine(new[] { Root }.Concat(parts).ToArray());
            Directory.CreateDirectory(path);
            return path;
        }

        public string File(string content, params string[] parts)
        {
            var path = Path.Combine(new[] { Root }.Concat(parts).ToArray());
            // Missing parent folders are created, and an existing file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Writes a file outside the root (a game's documents); it (or the first folder made for it)
        /// is deleted on dispose.
        /// </summary>
        public string Shipped(string directory, string content, params string[] parts)
        {
            var path = directory;
            foreach (var part in parts)
            {
                path = Path.Combine(path, part);
                // Existence is checked before anything is created, so only the outermost new path
                // is recorded. For example, with "My Games", "X" and "a.ini" under an existing
                // folder, only "My Games" is recorded. Paths under an already recorded one are
                // skipped.
                if (!System.IO.File.Exists(path) && !Directory.Exists(path) && !_shipped.Any(p => path.StartsWith(p + Path.DirectorySeparatorChar)))
                    _shipped.Add(path);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Writes a stand-in input file (the tracker's or the gamepad's) and points the environment
        /// variable at it; the variable is cleared on dispose.
        /// </summary>
        public string StandIn(string variable, params string[] lines)
        {
            // The file lives under the root, so it is removed with the root. A second call for the
            // same variable overwrites it.
            var path = Path.Combine(Root, variable + ".txt");
            System.IO.File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable(variable, path);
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
            // The condition is tested before each sleep, so a condition already true returns at
            // once. Otherwise it is polled every 20 ms until Wait passes, then TimeoutException
            // carries what.
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) throw new TimeoutException(what);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The state store's command handler with its services over the cache and Settings
        /// folders under root, as the app module builds them; the catalogue server is endpoint.
        /// </summary>
        public static CommandHandler CommandHandler(IProgram<State, Message, Command> program, IRestApiEndpoint endpoint, string root, IScheduler scheduler)
        {
            // This is a new file system rather than the instance one, because the method is
            // static.
            var fileSystem = new DiskFileSystem();
            var cache = fileSystem.AccessDirectory(Path.Combine(root, "cache"));
            var settings = fileSystem.AccessDirectory(Path.Combine(root, "Settings"));
            // A fixed version is given to both the settings service and the capability service.
            var appVersion = new Version(3, 0, 0, 0);
            return new CommandHandler(program.Commands, program.DispatchMessage,
                new GameInfoService(endpoint, EmbeddedContent.AccessContainedFile("defaultGamesList.json"),
                    cache.AccessContainedFile("cachedGamesList.json"), CultureInfo.InvariantCulture),
                new GameSettingsService(settings, appVersion, fileSystem, new Version2810Migrator(settings.Path, Guid.NewGuid)),
                new LastTrackerCapabilityService(cache.AccessContainedFile("lastKnownTrackerCapability.json"), appVersion, Formatting.Indented),
                scheduler);
        }

        /// <summary>The app's folders under the root, and the toggles the test sets.</summary>
        protected void RegisterHost(ContainerBuilder builder)
        {
            // Paths keeps the harness, so FreeTrackPath changed after registration is still seen.
            builder.RegisterInstance(new Paths(this)).As<IGameHubPaths>();
            builder.RegisterInstance(new Toggled(Toggles)).As<IFeatureToggleDictionary>();
        }

        /// <summary>What the app module gives the domain: the file system, the toggles, the store and its adapters.</summary>
        protected void RegisterAppModule(ContainerBuilder builder, IProgram<State, Message, Command> program)
        {
            RegisterHost(builder);
            builder.RegisterInstance(FileSystem).AsImplementedInterfaces();
            // Every FeatureToggle subclass in that assembly resolves both as itself and as
            // IFeatureToggle.
            builder.RegisterAssemblyTypes(typeof(FeatureToggle).Assembly).Where(t => t.IsSubclassOf(typeof(FeatureToggle))).AsSelf().As<IFeatureToggle>();
            builder.RegisterInstance(program).AsImplementedInterfaces();
            // Adapters are single instances, so every consumer shares one.
            builder.RegisterType<GameInfosAdapter>().As<IGameInfosAdapter>().SingleInstance();
            builder.RegisterType<GameSettingsAdapter>().As<IGameSettingsAdapter>().SingleInstance();
            builder.RegisterType<TrackerStatusAdapter>().As<ITrackerStatusAdapter>().SingleInstance();
        }

        /// <summary>A local folder feed under root holding one release of version; returns the feed's folder.</summary>
        public static string Feed(string root, string version)
        {
            var feed = Directory.CreateDirectory(Path.Combine(root, "feed")).FullName;
            var content = Directory.CreateDirectory(Path.Combine(root, "package", "lib", "net48")).FullName;
            System.IO.File.WriteAllText(Path.Combine(content, "GameHub.exe"), "new build");
            // For example, version "1.1.0" gives GameHub-1.1.0-full.nupkg.
            var package = Path.Combine(feed, $"GameHub-{version}-full.nupkg");
            // ZipFile is resolved by full assembly name at run time. A load failure surfaces here
            // when the feed is built.
            System.Reflection.Assembly.Load("System.IO.Compression.FileSystem, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089")
                .GetType("System.IO.Compression.ZipFile").GetMethod("CreateFromDirectory", new[] { typeof(string), typeof(string) })
                .Invoke(null, new object[] { Path.Combine(root, "package"), package });
            // The package is hashed only after the zip is written. ComputeHash reads to the end,
            // and stream.Length is the file size either way.
            using var stream = System.IO.File.OpenRead(package);
            using var sha1 = SHA1.Create();
            // Writes one RELEASES line: the SHA1 as 40 uppercase hex digits, the package name,
            // then its byte size.
            System.IO.File.WriteAllText(Path.Combine(feed, "RELEASES"),
                $"{string.Concat(sha1.ComputeHash(stream).Select(b => b.ToString("X2")))} GameHub-{version}-full.nupkg {stream.Length}\n");
            return feed;
        }

        public virtual void Dispose()
        {
            // Both variables are cleared whether or not StandIn set them.
            Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", null);
            Environment.SetEnvironmentVariable("XINPUT_STANDIN", null);
            // Folders are deleted recursively; any other recorded path is deleted as a file.
            foreach (var path in _shipped)
                if (Directory.Exists(path)) Directory.Delete(path, true); else System.IO.File.Delete(path);
            foreach (var key in _machineKeys)
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(key, false);
            if (!_freeTrackKeyExisted)
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Freetrack", false);
            // Mono keeps its registry under ~/.mono, so that folder goes only if the harness saw
            // it appear.
            if (!_homeMonoExisted && Directory.Exists(_homeMono))
                Directory.Delete(_homeMono, true);
            // The root goes last and recursively, taking the mods folder and every file written
            // under it.
            Directory.Delete(Root, true);
        }

        private sealed class Paths : IGameHubPaths
        {
            private readonly Harness _harness;

            public Paths(Harness harness)
            {
                _harness = harness;
                // The cache and Settings accessors are fixed at construction, both under the root.
                CacheDirectory = harness.FileSystem.AccessDirectory(Path.Combine(harness.Root, "cache"));
                SettingsDirectory = harness.FileSystem.AccessDirectory(Path.Combine(harness.Root, "Settings"));
            }

            public IDirectoryAccessor CacheDirectory { get; }
            public IDirectoryAccessor SettingsDirectory { get; }
            public IReadOnlyDirectoryAccessor EmbeddedContentDirectory => EmbeddedContent;
            public string UnityGameModsDirectoryPath => _harness.ModsPath;
            /// <summary>
            /// Read through the harness on each access.
            /// </summary>
            public string FreeTrackDirectoryPath => _harness.FreeTrackPath;
        }

        private sealed class Toggled : IFeatureToggleDictionary
        {
            private readonly Dictionary<string, string> _values;
            public Toggled(Dictionary<string, string> values) => _values = values;
            /// <summary>
            /// An unknown key yields null rather than throwing.
            /// </summary>
            public string GetValueForKey(string key) => _values.TryGetValue(key, out var value) ? value : null;
        }
    }
}
