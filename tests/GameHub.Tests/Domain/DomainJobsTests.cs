using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Autofac;
using Microsoft.Win32;
using NUnit.Framework;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.Filtering;
using Tobii.GameHub.Domain.HidApis;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.SupportedUnity;
using Tobii.GameHub.Domain.SupportedUnity.Settings;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Games.SupportedApplications;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.GameHub.Tests.Next;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Tests.Domain
{
    /// <summary>The game domain's jobs, each through the modules as the app registers them.</summary>
    public class DomainJobsTests
    {
        /// <summary>
        /// Installed appends the display name with no separator, so "Arma 3" gets the key
        /// "...\Uninstall\GameHubTestsArma 3".
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\GameHubTests";

        private DomainHarness _h;

        [SetUp]
        public void SetUp() => _h = new DomainHarness();

        [TearDown]
        public void TearDown() => _h.Dispose();

        /// <summary>
        /// Sorted, so the assertions don't depend on the repository's order.
        /// </summary>
        private string[] InstalledTitles() =>
            _h.Games.GetAll().Where(g => g.IsInstalled).Select(g => g.GameInfo.Title).OrderBy(t => t).ToArray();

        private string SteamGame(string library, string id, string name, string installDir, string exe)
        {
            // A minimal app manifest giving the id, name and install folder, written to the
            // library's steamapps folder.
            _h.File($"\"AppState\"\n{{\n\t\"appid\"\t\t\"{id}\"\n\t\"name\"\t\t\"{name}\"\n\t\"installdir\"\t\t\"{installDir}\"\n}}\n",
                library, "steamapps", $"appmanifest_{id}.acf");
            // The empty executable under steamapps/common/installDir marks the game as present;
            // its folder is returned.
            return Path.GetDirectoryName(_h.File("", library, "steamapps", "common", installDir, exe));
        }

        [Test]
        public void DetectsInstalledGamesFromSteamEpicAndTheUninstallRegistryAndScansAgainOnRequest()
        {
            var steam = _h.Dir("steam");
            var library = _h.Dir("library");
            _h.Registry(@"SOFTWARE\Valve\Steam", ("InstallPath", steam));
            // The library list names the Steam folder itself and a second library, so games in
            // both are scanned.
            _h.File($"\"libraryfolders\"\n{{\n\t\"0\"\n\t{{\n\t\t\"path\"\t\t\"{steam}\"\n\t}}\n\t\"1\"\n\t{{\n\t\t\"path\"\t\t\"{library}\"\n\t}}\n}}\n",
                "steam", "steamapps", "libraryfolders.vdf");
            var arma = SteamGame("library", "107410", "Arma 3", "Arma 3", "arma3.exe");

            _h.Registry(@"SOFTWARE\Epic Games\EpicGamesLauncher", ("AppDataPath", _h.Dir("epic")));
            // The install location is two levels above the executable: games/DCS, not
            // games/DCS/bin.
            var dcs = Path.GetDirectoryName(Path.GetDirectoryName(_h.File("", "games", "DCS", "bin", "DCS.exe")));
            _h.File(JsonString(new { DisplayName = "DCS World OpenBeta", InstallLocation = dcs }), "epic", "Manifests", "dcs.item");
            // A manifest that isn't JSON must not stop the other manifests from being read.
            _h.File("not json", "epic", "Manifests", "broken.item");

            var xplane = Path.GetDirectoryName(_h.File("", "games", "X-Plane 12", "X-Plane.exe"));
            _h.Registry(Uninstall, ("DisplayName", "X-Plane 12"), ("InstallLocation", xplane));

            _h.Refresh();

            // The Epic display name "DCS World OpenBeta" is listed under the title "DCS World".
            Assert.That(InstalledTitles(), Is.EqualTo(new[] { "Arma 3", "DCS World", "X-Plane 12" }));
            Assert.That(_h.Game<Arma3>().InstallDirectoryPaths, Is.EqualTo(new[] { arma }));
            Assert.That(_h.Game<DcsWorld>().InstallDirectoryPaths, Is.EqualTo(new[] { dcs }));
            Assert.That(_h.Game<XPlane12>().InstallDirectoryPaths, Is.EqualTo(new[] { xplane }));
            Assert.That(_h.Game<Arma3>().IsEnabled, Is.True, "a newly found game is switched on");

            // A game installed later is found by the next scan; one that is gone is dropped.
            SteamGame("steam", "65730", "Take On Helicopters", "Take On Helicopters", "TakeOnH.exe");
            // Both the folder and the registry entry are removed, so the next scan has nothing
            // that finds X-Plane.
            Directory.Delete(xplane, true);
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(Uninstall);

            _h.Refresh();

            Assert.That(InstalledTitles(), Is.EqualTo(new[] { "Arma 3", "DCS World", "Take On Helicopters" }));
        }

        /// <summary>A game in the uninstall registry, with its executable at exe under its folder.</summary>
        private string Installed(string displayName, params string[] exe)
        {
            // The executable path is built from the given parts under games/displayName, so nested
            // layouts like bin/DCS.exe work.
            _h.File("", new[] { "games", displayName }.Concat(exe).ToArray());
            var folder = _h.Dir("games", displayName);
            _h.Registry(Uninstall + displayName, ("DisplayName", displayName), ("InstallLocation", folder));
            return folder;
        }

        private static string AppDirectory => AppDomain.CurrentDomain.BaseDirectory;

        [Test]
        public void StartingAnArmaGameTurnsOnFreeTrackInItsProfilesAndTheFreeTrackOutputIsConfigured()
        {
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The profiles are written under the user's real Documents folder, so the test steps
            // aside rather than touch existing ones.
            if (Directory.Exists(Path.Combine(documents, "Arma 3")) || Directory.Exists(Path.Combine(documents, "Arma 3 - Other Profiles")))
                Assert.Ignore("Arma 3 profiles of this user are not touched");
            var profile = _h.Shipped(documents, "class freeTrackClass\n{\n\tenabled=0;\n\townSettings=0;\n};\n", "Arma 3", "player.Arma3Profile");
            var vars = _h.Shipped(documents, "x=1;\n", "Arma 3", "player.vars.Arma3Profile");
            var other = _h.Shipped(documents, "", "Arma 3 - Other Profiles", "Other", "other.Arma3Profile");
            // Runtime keys for both architectures, which is what the prerequisite check accepts,
            // so configuring FreeTrack isn't blocked.
            _h.Registry(@"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0", ("", ""));
            _h.Registry(@"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0\VC\Runtimes\x64", ("Installed", 1));
            _h.Registry(@"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0\VC\Runtimes\x86", ("Installed", 1));
            var arma = Installed("Arma 3", "arma3.exe");
            _h.Refresh();
            var game = _h.Game<Arma3>();

            // The FreeTrack client path is registered by the refresh, before any game starts.
            Assert.That(Registry.GetValue(@"HKEY_CURRENT_USER\Software\Freetrack\FreetrackClient", "Path", null), Is.EqualTo(_h.FreeTrackPath));

            _h.Processes.Start(new FakeProcess(Path.Combine(arma, "arma3.exe")));

            Assert.That(game.IsActivated, Is.True);
            Assert.That(game.ExtendedViewFeature.IsRunning, Is.True);
            // Only the freeTrackClass flags change; the .vars profile stays untouched and profiles
            // in the other-profiles folder are changed too.
            Assert.That(File.ReadAllText(profile), Does.Match(@"class freeTrackClass\s*{\s*enabled=1;\s*ownSettings=1;\s*};").And.Not.Contain("enabled=0"));
            Assert.That(File.ReadAllText(other), Does.Contain("enabled=1;"));
            Assert.That(File.ReadAllText(vars), Is.EqualTo("x=1;\n"));

            // The status screen configures the output that blocks the feature.
            var output = game.ExtendedViewFeature.BlockingHid;
            Assert.That(output, Is.InstanceOf<FreeTrackHid>());
            Assert.That(output.Configure(), Is.EqualTo(HidConfigureResult.Success));
            Assert.That(File.ReadAllText(Path.Combine(_h.FreeTrackPath, "FreeTrackClient64.dll")), Is.EqualTo(File.ReadAllText(Path.Combine(AppDirectory, "FreeTrackClient64.dll"))));
            // Once the output is configured, nothing blocks the feature.
            Assert.That(game.ExtendedViewFeature.BlockingHid, Is.Null);

            // Stopped through the instance GetProcessInfo returns, since the fake removes by
            // reference.
            _h.Processes.Stop(_h.Processes.GetProcessInfo("arma3"));
            Assert.That(game.IsActivated, Is.False);
            Assert.That(game.ExtendedViewFeature.IsRunning, Is.False);
        }

        [Test]
        public void DcsGetsItsHeadTrackerAndXPlaneItsPluginCopiedIntoTheGame()
        {
            var dcs = Installed("DCS World", "bin", "DCS.exe");
            var xplane = Installed("X-Plane 12", "X-Plane.exe");

            _h.Refresh();

            Assert.That(File.ReadAllText(Path.Combine(dcs, "bin", "HeadTracker.dll")), Is.EqualTo(File.ReadAllText(Path.Combine(AppDirectory, "HeadTracker.dll"))));
            var plugin = _h.Game<XPlane12>().ExtendedViewFeature.BlockingHid;
            Assert.That(plugin, Is.InstanceOf<XPlaneHid>());
            Assert.That(plugin.Configure(), Is.EqualTo(HidConfigureResult.Success));
            Assert.That(File.ReadAllText(Path.Combine(xplane, "Resources", "plugins", "TobiiPlugin", "64", "win.xpl")), Is.EqualTo(File.ReadAllText(Path.Combine(AppDirectory, "xplane", "TobiiPlugin", "64", "win.xpl"))));
        }

        [Test]
        public void WhereTheFreeTrackFolderDeniesWritingTheCopyIsHandedToTheElevatedRunner()
        {
            // Root may write anywhere but in /sys, so there the copy is denied to this process and
            // to the runner alike; the runner's failure is what the app logs.
            if (!Directory.Exists("/sys"))
                Assert.Ignore("needs a folder that denies writing");
            _h.FreeTrackPath = "/sys";
            var client = Path.Combine(AppDirectory, "FreeTrackClient.dll");
            _h.Registry(@"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0", ("", ""));
            _h.Registry(@"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0\VC\Runtimes\x64", ("Installed", 1));
            _h.Registry(@"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0\VC\Runtimes\x86", ("Installed", 1));

            var output = _h.Game<Arma3>().ExtendedViewFeature.BlockingHid;

            // Neither this process nor the elevated runner can write to /sys; the runner reports
            // back later, hence the polling for its log entry.
            Assert.That(output.Configure(), Is.EqualTo(HidConfigureResult.Failed));
            DomainHarness.Eventually(() => _h.Log.Has(LogEntrySeverity.Error,
                $"Could not copy files through elevated execution: {client} -> /sys/FreeTrackClient.dll"), "the elevated copy's outcome");
        }

        [Test]
        public void ListsUnityGamesFromTheModsFolderWritesTheirSettingsToSharedMemoryAndStartsTheLauncher()
        {
            var launched = Path.Combine(_h.Root, "launched.txt");
            // The launcher is a shell script that records its first argument, so the test can see
            // how it was called.
            var launcher = _h.File($"#!/bin/sh\necho \"$1\" > \"{launched}\"\n", "mods", "LauncherX64.exe");
            // Without the execute bit the script could not be started.
            Process.Start("chmod", $"+x \"{launcher}\"").WaitForExit();
            _h.File(JsonString(new { ProcessName = "UnityGame", IsX64 = true }), "mods", "UnityGame", "plugin.json");
            // The unrecognised "Unknown" setting is dropped; the features follow the listed order,
            // and CenterAtGaze's 50 arrives as CenterKey 50.
            _h.File(JsonString(new { Identifier = "UnityGame", DisplayName = "Unity Game", Id = 424242, Settings = new object[] { "AimAtGaze", new { CenterAtGaze = 50 }, "Unknown" } }),
                "mods", "UnityGame", "gamehub.json");
            // An empty plugin.json with no gamehub.json must not produce a game.
            _h.File("", "mods", "NoGame", "plugin.json");
            var exe = _h.File("", "games", "UnityGame", "UnityGame.exe");
            _h.File("", "games", "UnityGame", "UnityGame_Data", "Managed", "UnityEngine.dll");
            _h.Refresh();

            var game = _h.Games.GetAll().OfType<SupportedUnityApplication>().Single();
            Assert.That(game.GameInfo.Title, Is.EqualTo("Unity Game"));
            Assert.That(game.SupportedFeatures.Select(f => f.Id), Is.EqualTo(new[] { "UnityAimAtGaze", "UnityCenterAtGaze" }));
            Assert.That(game.TrySetInstallLocation(new DirectoryInfo(Path.GetDirectoryName(exe))), Is.True);
            game.IsEnabled = true;

            // The id of this test process gives the launcher the id of a process that is really
            // running.
            var process = new FakeProcess(exe, id: Process.GetCurrentProcess().Id);
            _h.Processes.Start(process);

            DomainHarness.Eventually(() => File.Exists(launched) && File.ReadAllText(launched).Trim() == process.Id.ToString(), "the launcher run with the game's pid");
            Assert.That(_h.TrackerController.TrackedWindow, Is.SameAs(process));
            using var memory = new SharedMemory<GamePluginSettings>("UnityGame");
            Assert.That(memory.Read().CenterAtGaze.CenterKey, Is.EqualTo(50));
            // Listed features start switched off until the store enables them.
            Assert.That(memory.Read().AimAtGaze.Enabled, Is.False);

            // Settings changed in the store for the running game reach the plug-in.
            var settings = game.GetGameSettings();
            // The store is changed through the program, as the app does; the with-expression
            // copies settings with only AimAtGaze replaced.
            _h.Program.DispatchMessage(new Tobii.GameHub.Next.Core.Message.UpdateSettingsFromLegacy(settings with
            {
                FeatureSettings = settings.FeatureSettings.SetItem(FeatureId.UnityAimAtGaze, new FeatureSettings.UnityAimAtGaze(true))
            }));
            // The store update reaches the plug-in asynchronously, so this polls.
            DomainHarness.Eventually(() => memory.Read().AimAtGaze.Enabled, "the new settings in shared memory");
        }

        [Test]
        public void FiltersAndSearchesTheGamesList()
        {
            // The cached list sets genres, features, publishers, free and tracker compatibility
            // per game.
            _h.File(JsonString(new
            {
                hits = new object[]
                {
                    new { id = 21479, title = "Arma 3", genres = new[] { "Simulation", "Shooter" }, features = new[] { "ExtendedView" }, publishers = new[] { "Bohemia Interactive" }, compatibility = new { horizon = true } },
                    new { id = 21662, title = "DCS World", genres = new[] { "Simulation" }, features = new[] { "ExtendedView" }, free = true, compatibility = new { horizon = true, horizon_d2c = true } },
                    new { id = 29314, title = "Arma 2", genres = new[] { "Shooter" }, developers = new[] { "Bohemia Interactive" } },
                    new { id = 31000, title = "Built In", genres = new[] { "Action" }, features = new[] { "AimAtGaze" }, misc = new { source_integrated = true } },
                }
            }), "cache", "cachedGamesList.json");
            _h.Refresh();
            var games = _h.Games.GetAll().Select(g => g.GameInfo).ToList();
            string[] Titles(params IGameFilter[] filters) => games.Where(g => filters.All(f => f.Filter(g))).Select(g => g.Title).OrderBy(t => t).ToArray();

            // Star Citizen is listed without being in the cache; "Built In" is a source-integrated
            // game through its source_integrated flag.
            Assert.That(_h.Games.GetAll().OfType<SourceIntegrationSupportedApplication>().Select(g => g.GameInfo.Title), Is.EquivalentTo(new[] { "Star Citizen", "Built In" }));
            // The search matches case-insensitively across publishers and developers: Arma 3 by
            // publisher, Arma 2 by developer.
            Assert.That(Titles(new SearchGameFilter { SearchTerms = new[] { "bohemia" } }), Is.EqualTo(new[] { "Arma 2", "Arma 3" }));
            // Every term must match, so "arma" plus "3" leaves only Arma 3.
            Assert.That(Titles(new SearchGameFilter { SearchTerms = new[] { "arma", "3" } }), Is.EqualTo(new[] { "Arma 3" }));
            // Titles combines filters with All: Simulation alone gives Arma 3 and DCS World, and
            // only DCS World is free.
            Assert.That(Titles(new GenreGameFilter { Genres = new[] { "Simulation" } }, new FreeGameFilter { Enabled = true }), Is.EqualTo(new[] { "DCS World" }));
            Assert.That(Titles(new FeatureGameFilter { Features = new[] { "AimAtGaze" } }), Is.EqualTo(new[] { "Built In" }));
            // Only DCS World has horizon_d2c set.
            Assert.That(Titles(new TrackerGameFilter { TrackerCapability = TrackerCapability.D2C }), Is.EqualTo(new[] { "DCS World" }));
        }

        [Test]
        public void ChecksForTheVisualCppRuntime()
        {
            const string dependencies = @"SOFTWARE\Classes\Installer\Dependencies\";
            const string runtimes = @"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\12.0\VC\Runtimes\";
            var prerequisite = _h.Container.Resolve<IPrerequisite>();
            // Each check writes its keys, asks, then deletes them, so no check sees another's
            // keys.
            bool InstalledWith(params string[] keys)
            {
                foreach (var key in keys)
                    _h.Registry(key, ("Installed", 1));
                var installed = prerequisite.IsCorrectVcRedistInstalled();
                foreach (var key in keys)
                    Registry.LocalMachine.DeleteSubKeyTree(key);
                return installed;
            }

            // With no runtime keys, configuring the FreeTrack output reports the missing runtime
            // instead of copying.
            Assert.That(InstalledWith(), Is.False);
            Assert.That(_h.Game<Arma3>().ExtendedViewFeature.BlockingHid.Configure(), Is.EqualTo(HidConfigureResult.VcRedistMissing));
            Assert.That(InstalledWith(runtimes + "x64", runtimes + "x86"), Is.True);
            // One architecture alone is not enough.
            Assert.That(InstalledWith(runtimes + "x64"), Is.False);
            // Only some pairs of dependency keys count, so the last two lines show a pair accepted
            // and a pair refused.
            Assert.That(InstalledWith(dependencies + "{ef6b00ec-13e1-4c25-9064-b2f383cb8412}", dependencies + "{f65db027-aff3-4070-886a-0d87064aabb1}"), Is.True);
            Assert.That(InstalledWith(dependencies + "{042d26ef-3dbe-4c25-95d3-4c1b11b235a7}", dependencies + "{050d4fc8-5d48-4b8f-8972-47c82c46020f}"), Is.False, "two keys of one group");
        }

        [Test]
        public void StartsTheTrackerConfigurationToolWithTheAskedStep()
        {
            var configuration = _h.Container.Resolve<ITrackerConfiguration>();
            configuration.DisplaySetup();
            // No tool path: not installed, and the first DisplaySetup launches nothing, as the
            // three recorded lines show.
            Assert.That(configuration.ToolsInstalled, Is.False);

            var calls = Path.Combine(_h.Root, "tool.txt");
            // The script appends each call's arguments as one line, keeping the calls in order.
            _h.ConfigurationTool.Path = _h.File($"#!/bin/sh\necho \"$@\" >> \"{calls}\"\n", "tool", "ConfigurationTool.exe");
            Process.Start("chmod", $"+x \"{_h.ConfigurationTool.Path}\"").WaitForExit();

            configuration.DisplaySetup();
            configuration.NewCalibration();
            configuration.ReCalibration();

            // One flag per step, in the order the steps were asked for.
            Assert.That(File.ReadAllLines(calls), Is.EqualTo(new[] { "-S", "-N", "-C" }));
        }

        [Test]
        public void WarnsWhenSeveralGamesRunAndHandsOverWhenTheFirstStops()
        {
            var arma = Installed("Arma 3", "arma3.exe");
            var dcs = Installed("DCS World", "bin", "DCS.exe");
            _h.Refresh();
            var tracker = _h.Container.Resolve<IApplicationActivationTracker>();
            var changes = 0;
            tracker.RunningApplicationChanged += (_, _) => changes++;
            var armaProcess = new FakeProcess(Path.Combine(arma, "arma3.exe"));

            _h.Processes.Start(armaProcess);
            _h.Processes.Start(new FakeProcess(Path.Combine(dcs, "bin", "DCS.exe")));

            // The second game is listed as running, which is what the warning shows, but stays
            // inactive while the first runs.
            Assert.That(tracker.RunningApplications.Select(g => g.GameInfo.Title), Is.EqualTo(new[] { "Arma 3", "DCS World" }), "two running games: the warning");
            Assert.That(tracker.CurrentApplication, Is.SameAs(_h.Game<Arma3>()));
            Assert.That(_h.Game<DcsWorld>().IsActivated, Is.False);
            Assert.That(_h.Log.Has(LogEntrySeverity.Information, "Cannot activate DCS World (21662), Arma 3 (21479) is already running."), Is.True);

            _h.Processes.Stop(armaProcess);

            Assert.That(tracker.RunningApplications, Is.EqualTo(new[] { _h.Game<DcsWorld>() }));
            Assert.That(_h.Game<DcsWorld>().IsActivated, Is.True);
            // One change for each start and one for the stop.
            Assert.That(changes, Is.EqualTo(3));
        }

        [Test]
        public void AnXPlanePluginErrorStopsTheOutputWithTheViewCentred()
        {
            // The last argument names the shared memory maps, hence the "errortest" suffix on both
            // map names below.
            var hid = _h.Container.Resolve<XPlaneHid.Factory>()(() => null, () => null, "errortest");
            hid.Activate();
            using var info = MemoryMappedFile.CreateOrOpen("TobiiXPlaneInfo_SharedMem_errortest", Marshal.SizeOf(typeof(SharedMemoryInfo)));
            using var infoView = info.CreateViewAccessor();
            var error = new SharedMemoryInfo { Status = SharedMemoryStatus.ErrorLoadingDll };
            // The plug-in status reads as an error before the first write.
            infoView.Write(0, ref error);
            // A non-zero yaw, so the zero read afterwards shows the view was centred.
            hid.YawDegrees = 30;

            // Deactivate writes as well; the small stack makes an endless recursion overflow quickly.
            Exception thrown = null;
            var write = new Thread(() =>
            {
                try { hid.Write(interpolationFactor: 1); }
                catch (Exception e) { thrown = e; }
            }, 256 * 1024);
            write.Start();
            // A write still running after Wait fails here rather than blocking the test.
            Assert.That(write.Join(DomainHarness.Wait), Is.True, "the write ended");
            Assert.That(thrown, Is.Null);

            using var data = MemoryMappedFile.CreateOrOpen("TobiiXPlaneData_SharedMem_errortest", Marshal.SizeOf(typeof(SharedMemoryExtendedViewData)));
            using var dataView = data.CreateViewAccessor();
            dataView.Read(0, out SharedMemoryExtendedViewData written);
            Assert.That(written.GameHubStatus, Is.EqualTo(GameHubToSharedMemoryStatus.Stop));
            Assert.That(written.Yaw, Is.EqualTo(0f));
        }

        [Test]
        public void AUnityModFolderWithoutItsPluginFileIsSkippedAndTheOtherGamesListed()
        {
            _h.File(JsonString(new { ProcessName = "UnityGame", IsX64 = true }), "mods", "UnityGame", "plugin.json");
            _h.File(JsonString(new { Identifier = "UnityGame", DisplayName = "Unity Game", Id = 424242, Settings = new object[] { "AimAtGaze" } }),
                "mods", "UnityGame", "gamehub.json");
            // This folder has gamehub.json but no plugin.json.
            _h.File(JsonString(new { Identifier = "NoPlugin", DisplayName = "No Plugin", Id = 424243, Settings = new object[] { "AimAtGaze" } }),
                "mods", "NoPlugin", "gamehub.json");

            _h.Refresh();

            Assert.That(_h.Games.GetAll().OfType<SupportedUnityApplication>().Select(g => g.GameInfo.Title), Is.EqualTo(new[] { "Unity Game" }));
        }

        [Test]
        public void AClearedResetViewHotkeyNoLongerResetsTheView()
        {
            _h.Refresh();
            var feature = _h.Game<Arma3>().ExtendedViewFeature;
            var hotkeys = (FakeHotkeyFactory)_h.Container.Resolve<IHotkeyFactory>();
            var statistics = (FakeStatisticsRecorder)_h.Container.Resolve<IStatisticsRecorder>();
            var f1 = new HotkeySettings(ImmutableArray<HotkeyComponent>.Empty, new HotkeyComponent.Keyboard(KeyboardKey.F1), true, false, false);
            feature.UpdateSettings(s => s with { ResetViewHotkey = f1 });
            // Earlier setting updates may already have created hotkeys, so the last live one with
            // these settings is taken.
            var hotkey = hotkeys.Live.Last(h => h.Settings == f1);
            hotkey.Press();
            Assert.That(statistics.Find("hotkey.resetHead.pressed"), Has.Length.EqualTo(1));

            feature.UpdateSettings(s => s with { ResetViewHotkey = null });
            // The old hotkey object is pressed again; clearing the setting must stop it from
            // recording a reset.
            hotkey.Press();

            Assert.That(statistics.Find("hotkey.resetHead.pressed"), Has.Length.EqualTo(1));
        }

        /// <summary>
        /// Property names are written as given, so the JSON keys keep their PascalCase or lower
        /// case.
        /// </summary>
        internal static string JsonString(object value) => Newtonsoft.Json.JsonConvert.SerializeObject(value);
    }
}
