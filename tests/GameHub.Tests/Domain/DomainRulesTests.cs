using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Domain.SupportedUnity;
using Tobii.GameHub.Games.SupportedApplications;

namespace Tobii.GameHub.Tests.Domain
{
    /// <summary>Rules and error paths the domain's jobs rest on.</summary>
    public class DomainRulesTests
    {
        /// <summary>
        /// Each test gets a new harness with its own temp root, so files and registry keys never
        /// carry over between tests.
        /// </summary>
        private DomainHarness _h;

        [SetUp]
        public void SetUp() => _h = new DomainHarness();

        [TearDown]
        public void TearDown() => _h.Dispose();

        [Test]
        public void SteamGamesMatchByLettersAndDigitsAndNeedTheirFolderUnderCommon()
        {
            var steam = _h.Dir("steam");
            _h.Registry(@"SOFTWARE\Valve\Steam", ("InstallPath", steam));
            _h.File($"\"libraryfolders\"\n{{\n\t\"path\"\t\t\"{steam}\"\n}}\n", "steam", "steamapps", "libraryfolders.vdf");
            void Manifest(string file, string lines) => _h.File("\"AppState\"\n{\n" + lines + "}\n", "steam", "steamapps", file);
            // The manifest name differs from the listed title in case, a hyphen and a trademark
            // sign, yet matches: only letters and digits count, and case is ignored.
            Manifest("appmanifest_1.acf", "\t\"name\"\t\t\"ARMA-3™\"\n\t\"installdir\"\t\t\"Arma3Folder\"\n");
            _h.File("", "steam", "steamapps", "common", "Arma3Folder", "arma3.exe");
            // Without a name the folder name is matched.
            Manifest("appmanifest_2.acf", "\t\"installdir\"\t\t\"Take On Helicopters\"\n");
            _h.File("", "steam", "steamapps", "common", "Take On Helicopters", "TakeOnH.exe");
            // A manifest whose folder is gone, one without a folder, and files that are no manifests.
            Manifest("appmanifest_3.acf", "\t\"name\"\t\t\"Arma 2\"\n\t\"installdir\"\t\t\"Arma 2\"\n");
            Manifest("appmanifest_4.acf", "\t\"name\"\t\t\"Elite Dangerous\"\n");
            Manifest("appmanifest_5.txt", "\t\"name\"\t\t\"Prepar3D\"\n\t\"installdir\"\t\t\"Prepar3D\"\n");
            // The folder and executable exist, so this game is left out only because its manifest
            // does not end in .acf.
            _h.File("", "steam", "steamapps", "common", "Prepar3D", "Prepar3D.exe");

            _h.Refresh();

            // Titles come from the game list, not from the manifest name.
            Assert.That(_h.Games.GetAll().Where(g => g.IsInstalled).Select(g => g.GameInfo.Title), Is.EquivalentTo(new[] { "Arma 3", "Take On Helicopters" }));
        }

        [Test]
        public void TheUnityLauncherIsNotStartedWithoutUnityFilesOrForAnotherBitness()
        {
            var launched = Path.Combine(_h.Root, "launched.txt");
            // If started, this script writes its first argument to launched.txt, so that file's
            // absence proves the launcher never ran.
            var launcher = _h.File($"#!/bin/sh\necho \"$1\" > \"{launched}\"\n", "mods", "LauncherX64.exe");
            Process.Start("chmod", $"+x \"{launcher}\"").WaitForExit();
            _h.File(DomainJobsTests.JsonString(new { ProcessName = "UnityGame", IsX64 = true }), "mods", "UnityGame", "plugin.json");
            _h.File(DomainJobsTests.JsonString(new { DisplayName = "Unity Game", Id = 424243, Settings = new[] { "GazeAware" } }), "mods", "UnityGame", "gamehub.json");
            var exe = _h.File("", "games", "UnityGame", "UnityGame.exe");
            // The data folder exists, but Managed/UnityEngine.dll is added only after the first
            // run, so the first run fails the directory check.
            _h.Dir("games", "UnityGame", "UnityGame_Data");
            _h.Refresh();
            var game = _h.Games.GetAll().OfType<SupportedUnityApplication>().Single();
            var errors = new List<string>();
            game.ActivationError += e => errors.Add(e.Message);
            Assert.That(game.TrySetInstallLocation(new DirectoryInfo(Path.GetDirectoryName(exe))), Is.True);
            game.IsEnabled = true;
            void Run(ProcessBitness bitness)
            {
                var process = new FakeProcess(exe, bitness, Process.GetCurrentProcess().Id);
                _h.Processes.Start(process);
                _h.Processes.Stop(process);
            }

            // The first run is rejected for the missing DLL. The second has the DLL but a 32-bit
            // process, while plugin.json asks for x64.
            Run(ProcessBitness.X64);
            _h.File("", "games", "UnityGame", "UnityGame_Data", "Managed", "UnityEngine.dll");
            Run(ProcessBitness.X86);

            // Errors arrive in run order, one per run.
            Assert.That(errors, Is.EqualTo(new[] { "Invalid game directory", "Unsupported platform" }));
            Assert.That(File.Exists(launched), Is.False);
            Assert.That(_h.TrackerController.TrackedWindow, Is.Null);
        }
    }
}
