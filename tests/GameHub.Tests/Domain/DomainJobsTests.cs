using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autofac;
using Microsoft.Win32;
using NUnit.Framework;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.Filtering;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.SupportedUnity;
using Tobii.GameHub.Domain.SupportedUnity.Settings;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Games.SupportedApplications;
using Tobii.GameHub.Next.Core.Model;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.GameHub.Tests.Domain
{
    /// <summary>The game domain's jobs, each through the modules as the app registers them.</summary>
    public class DomainJobsTests
    {
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\GameHubTests";

        private DomainHarness _h;

        [SetUp]
        public void SetUp() => _h = new DomainHarness();

        [TearDown]
        public void TearDown() => _h.Dispose();

        private string[] InstalledTitles() =>
            _h.Games.GetAll().Where(g => g.IsInstalled).Select(g => g.GameInfo.Title).OrderBy(t => t).ToArray();

        private string SteamGame(string library, string id, string name, string installDir, string exe)
        {
            _h.File($"\"AppState\"\n{{\n\t\"appid\"\t\t\"{id}\"\n\t\"name\"\t\t\"{name}\"\n\t\"installdir\"\t\t\"{installDir}\"\n}}\n",
                library, "steamapps", $"appmanifest_{id}.acf");
            return Path.GetDirectoryName(_h.File("", library, "steamapps", "common", installDir, exe));
        }

        [Test]
        public void DetectsInstalledGamesFromSteamEpicAndTheUninstallRegistryAndScansAgainOnRequest()
        {
            var steam = _h.Dir("steam");
            var library = _h.Dir("library");
            _h.Registry(@"SOFTWARE\Valve\Steam", ("InstallPath", steam));
            _h.File($"\"libraryfolders\"\n{{\n\t\"0\"\n\t{{\n\t\t\"path\"\t\t\"{steam}\"\n\t}}\n\t\"1\"\n\t{{\n\t\t\"path\"\t\t\"{library}\"\n\t}}\n}}\n",
                "steam", "steamapps", "libraryfolders.vdf");
            var arma = SteamGame("library", "107410", "Arma 3", "Arma 3", "arma3.exe");

            _h.Registry(@"SOFTWARE\Epic Games\EpicGamesLauncher", ("AppDataPath", _h.Dir("epic")));
            var dcs = Path.GetDirectoryName(Path.GetDirectoryName(_h.File("", "games", "DCS", "bin", "DCS.exe")));
            _h.File(JsonString(new { DisplayName = "DCS World OpenBeta", InstallLocation = dcs }), "epic", "Manifests", "dcs.item");
            _h.File("not json", "epic", "Manifests", "broken.item");

            var xplane = Path.GetDirectoryName(_h.File("", "games", "X-Plane 12", "X-Plane.exe"));
            _h.Registry(Uninstall, ("DisplayName", "X-Plane 12"), ("InstallLocation", xplane));

            _h.Refresh();

            Assert.That(InstalledTitles(), Is.EqualTo(new[] { "Arma 3", "DCS World", "X-Plane 12" }));
            Assert.That(_h.Game<Arma3>().InstallDirectoryPaths, Is.EqualTo(new[] { arma }));
            Assert.That(_h.Game<DcsWorld>().InstallDirectoryPaths, Is.EqualTo(new[] { dcs }));
            Assert.That(_h.Game<XPlane12>().InstallDirectoryPaths, Is.EqualTo(new[] { xplane }));
            Assert.That(_h.Game<Arma3>().IsEnabled, Is.True, "a newly found game is switched on");

            // A game installed later is found by the next scan; one that is gone is dropped.
            SteamGame("steam", "65730", "Take On Helicopters", "Take On Helicopters", "TakeOnH.exe");
            Directory.Delete(xplane, true);
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(Uninstall);

            _h.Refresh();

            Assert.That(InstalledTitles(), Is.EqualTo(new[] { "Arma 3", "DCS World", "Take On Helicopters" }));
        }

        internal static string JsonString(object value) => Newtonsoft.Json.JsonConvert.SerializeObject(value);
    }
}
