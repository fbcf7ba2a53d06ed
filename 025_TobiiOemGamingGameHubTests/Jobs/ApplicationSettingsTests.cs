using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autofac;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using SharpDX.DirectInput;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.Common.Registry;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications;
using Tobii.Oem.Gaming.InfiniteScreen.ElevatedExecution;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    public class ApplicationSettingsTests
    {
        /// <summary>
        /// Exactly one EuroTruckSimulator2 must be registered, or Single throws.
        /// </summary>
        private static EuroTruckSimulator2 Ets2(IContainer container) =>
            container.Resolve<IEnumerable<ISupportedApplication>>().OfType<EuroTruckSimulator2>().Single();

        [Test]
        public void AGamesSettingsAreSavedAsJsonAndReadBackInTheNextSession()
        {
            var folder = TestHost.TempPath("settings/ets2");
            // An empty executable under bin\win_x86 is enough for the folder to be accepted as
            // this game's install location.
            File.WriteAllText(Path.Combine(TestHost.TempPath(@"settings/ets2/bin\win_x86"), "eurotrucks2.exe"), "");
            using (var container = TestHost.Build())
            {
                // The test build writes under its own settings root, with one folder per game
                // name.
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tobii", "InfiniteScreenTests", "Settings", "Euro Truck Simulator 2", "settings.json");
                var game = Ets2(container);
                game.TrySetInstallLocation(new DirectoryInfo(folder));
                game.IsEnabled = true;
                var settings = game.InfiniteScreenFeature.Settings;
                settings.GazeViewMode = GazeViewMode.ElasticEyeView;
                settings.GazeViewYawRange = new DoubleValueRange(-0.3, 0.3);
                settings.GazeViewSensitivityGradient.Scale = 0.7;
                var hotkey = new KeyboardHotkeySettings(Key.F11);
                hotkey.ModifierKeys.Add(Key.LeftControl);
                settings.CenterViewHotkeySettings = hotkey;
                game.SaveSettings();
                // Saving finishes in the background. Waiting until the file parses as JSON avoids
                // reading it half-written.
                Assert.That(TestHost.WaitFor(() => IsJson(file)), Is.True);
            }

            // keepData keeps the files from the first container, so this second session reads what
            // the first one saved.
            using (var container = TestHost.Build(keepData: true))
            {
                var game = Ets2(container);
                // Blocks until loading ends; before that the feature still holds default settings.
                game.LoadSettingsAsync().Wait();
                var settings = game.InfiniteScreenFeature.Settings;
                Assert.That(game.InstallDirectoryPath, Is.EqualTo(folder));
                Assert.That(game.IsEnabled, Is.True);
                Assert.That(settings.GazeViewMode, Is.EqualTo(GazeViewMode.ElasticEyeView));
                Assert.That(settings.GazeViewYawRange.Minimum, Is.EqualTo(-0.3));
                Assert.That(settings.GazeViewSensitivityGradient.Scale, Is.EqualTo(0.7));
                var hotkey = (KeyboardHotkeySettings)settings.CenterViewHotkeySettings;
                Assert.That(hotkey.ActivatorKey, Is.EqualTo(Key.F11));
                Assert.That(hotkey.ModifierKeys, Is.EqualTo(new[] { Key.LeftControl }));
            }
        }

        /// <summary>
        /// Any read or parse error counts as "not JSON yet", including a missing file or one locked
        /// mid-write.
        /// </summary>
        private static bool IsJson(string file)
        {
            try
            {
                JObject.Parse(File.ReadAllText(file));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static ISupportedApplication Unsupported(IContainer container, string title)
        {
            var hub = container.Resolve<IGameHub>();
            hub.Start();
            // Unsupported games appear only after data initialization. The 20 s limit keeps a hang
            // from blocking the run.
            Assert.That(hub.WaitForDataInitializedAsync().Wait(20000), Is.True);
            return hub.SupportedApplications.Single(g => g.Title == title);
        }

        private static string SettingsFile(string gameName) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tobii", "InfiniteScreenTests", "Settings", gameName, "settings.json");

        [Test]
        public void AnUnsupportedGameKeepsItsFolderAndItsEnabledStateInTheNextSession()
        {
            var folder = TestHost.TempPath("settings/origins");
            using (var container = TestHost.Build())
            {
                var game = Unsupported(container, "Assassin's Creed Origins");
                Assert.That(game.TrySetInstallLocation(new DirectoryInfo(folder)), Is.True);
                game.IsEnabled = true;
                game.SaveSettings();
                Assert.That(TestHost.WaitFor(() => IsJson(SettingsFile("Assassin's Creed Origins"))), Is.True);
            }

            using (var container = TestHost.Build(keepData: true))
            {
                // There is no explicit load here: starting the hub alone must restore the saved
                // folder and enabled state.
                var game = Unsupported(container, "Assassin's Creed Origins");
                Assert.That(game.InstallDirectoryPath, Is.EqualTo(folder));
                Assert.That(game.IsEnabled, Is.True);
            }
        }

        [Test]
        public void APartlyWrittenSettingsFileCountsAsNoSettingsAndTheGamesStillLoad()
        {
            using (var container = TestHost.Build())
            {
                var file = SettingsFile("Deus Ex: Mankind Divided");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Truncated JSON, as an interrupted write would leave it. The game list must still
                // load, and this game counts as not installed.
                File.WriteAllText(file, "{\n  \"GameExecutablePath\": \"C:\\\\Games\\\\Deus");

                Assert.That(Unsupported(container, "Deus Ex: Mankind Divided").IsInstalled, Is.False);
            }
        }

        [Test]
        public void AGameFolderIsAcceptedWithAnyOfItsExecutablesOrFromTheBinOrDataSubfolderPicked()
        {
            var arma3 = TestHost.TempPath("folders/arma3");
            // arma3_x64.exe rather than arma3.exe: any one of the title's executables is enough.
            File.WriteAllText(Path.Combine(arma3, "arma3_x64.exe"), "");
            var il2 = TestHost.TempPath("folders/il2");
            File.WriteAllText(Path.Combine(TestHost.TempPath(@"folders/il2/bin\game"), "Il-2.exe"), "");
            var ets2 = TestHost.TempPath("folders/ets2");
            File.WriteAllText(Path.Combine(TestHost.TempPath(@"folders/ets2/bin\win_x64"), "eurotrucks2.exe"), "");
            using (var container = TestHost.Build())
            {
                var games = container.Resolve<IEnumerable<ISupportedApplication>>().ToList();

                var arma = games.OfType<Arma3>().Single();
                Assert.That(arma.TrySetInstallLocation(new DirectoryInfo(arma3)), Is.True);
                var sturmovik = games.OfType<IL2SturmovikBattleOfStalingrad>().Single();
                // Picking the data subfolder still stores the game root as the install path.
                Assert.That(sturmovik.TrySetInstallLocation(new DirectoryInfo(TestHost.TempPath("folders/il2/data"))), Is.True);
                Assert.That(sturmovik.InstallDirectoryPath, Is.EqualTo(il2));
                var truck = Ets2(container);
                // The same holds for the bin folder, two levels above the executable.
                Assert.That(truck.TrySetInstallLocation(new DirectoryInfo(TestHost.TempPath("folders/ets2/bin"))), Is.True);
                Assert.That(truck.InstallDirectoryPath, Is.EqualTo(ets2));
            }
        }

        [Test]
        public void TheAutostartKeyStartsTheApplicationHiddenAtLogonUntilItIsTurnedOff()
        {
            using (var container = TestHost.Build())
            {
                var autostart = container.Resolve<AutostartRegistryKey>();
                autostart.Enable();
                using (var run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                {
                    // The path is quoted because it may contain spaces, and -hidden follows it.
                    Assert.That(run.GetValue("InfiniteScreen"), Is.EqualTo("\"" + Process.GetCurrentProcess().MainModule.FileName + "\" -hidden"));
                }

                autostart.Disable();
                // Disable removes the value entirely rather than blanking it.
                Assert.That(autostart.ValueExists, Is.False);
            }
        }

        [Test]
        public void TheVersionCheckReportsTheNewerVersionInTheVersionFileTheSettingNames()
        {
            using (var container = TestHost.Build())
            {
                var monitor = container.Resolve<IApplicationVersionMonitor>();
                DownloadableVersion found = null;
                monitor.NewDownloadableVersionAvailable += (sender, e) => found = e.DownloadableVersion;

                monitor.CheckForNewVersion();

                // The version file's 99.1 is compared as a four-part version, 99.1.0.0.
                Assert.That(found.Version, Is.EqualTo(new Version(99, 1, 0, 0)));
                Assert.That(found.DownloadUrl.LocalPath, Is.EqualTo(Path.Combine(TestContext.CurrentContext.TestDirectory, "TestData", "updates", "InfiniteScreenSetup-99.1.exe")));
            }
        }

        [Test]
        public void TheDcsCopyBacksUpTheTargetAndExitsWithZeroOrOneOnFailure()
        {
            var folder = TestHost.TempPath("dcs-copy");
            var source = Path.Combine(folder, "HeadTracker.dll");
            var target = Path.Combine(folder, "target.dll");
            File.WriteAllText(source, "new");
            File.WriteAllText(target, "old");

            // Exit code 0 means success: the target is overwritten and its old content is kept in
            // target.bak.
            Assert.That(RunDcsCopy("dcs", source, target), Is.EqualTo(0));
            Assert.That(File.ReadAllText(target), Is.EqualTo("new"));
            Assert.That(File.ReadAllText(target + ".bak"), Is.EqualTo("old"));
            // A missing source gives exit code 1.
            Assert.That(RunDcsCopy("dcs", Path.Combine(folder, "missing.dll"), target), Is.EqualTo(1));
        }

        private static int RunDcsCopy(params string[] args)
        {
            var exe = typeof(ElevatedExecutionRunner).Assembly.Location;
            // Each argument is wrapped in quotes so that paths with spaces stay single arguments.
            // Mono is started directly, not through the shell.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\""))) { UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                // ExitCode throws while the process is still running, so WaitForExit must come
                // first.
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
