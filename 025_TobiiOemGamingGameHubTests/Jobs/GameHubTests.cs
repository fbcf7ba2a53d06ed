using System.IO;
using System.Linq;
using Autofac;
using Microsoft.Win32;
using NUnit.Framework;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    public class GameHubTests
    {
        [Test]
        public void StartFindsInstalledGamesListsHidUnityAndUnsupportedGamesAndWatchesTheirProcesses()
        {
            // Euro Truck Simulator 2 through its Windows uninstall entry, Arma 3 through a Steam library.
            var ets2 = TestHost.TempPath("hub/ets2");
            File.WriteAllText(Path.Combine(TestHost.TempPath(@"hub/ets2/bin\win_x64"), "eurotrucks2.exe"), "");
            using (var uninstall = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\ETS2"))
            {
                uninstall.SetValue("DisplayName", "Euro Truck Simulator 2");
                uninstall.SetValue("InstallLocation", ets2);
            }

            var steam = TestHost.TempPath("hub/steam");
            File.WriteAllText(Path.Combine(TestHost.TempPath("hub/steam/steamapps/common/Arma 3"), "arma3.exe"), "");
            // The manifest's name must match the title, and its installdir gives the folder under
            // steamapps\common.
            File.WriteAllText(Path.Combine(steam, "steamapps", "appmanifest_107410.acf"), "\"AppState\"\n{\n\t\"name\"\t\t\"Arma 3\"\n\t\"installdir\"\t\t\"Arma 3\"\n}\n");
            using (var steamKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Valve\Steam"))
            {
                steamKey.SetValue("InstallPath", steam);
            }

            using (var container = TestHost.Build())
            {
                var hub = container.Resolve<IGameHub>();
                hub.Start();
                Assert.That(hub.WaitForDataInitializedAsync().Wait(20000), Is.True);

                var games = hub.SupportedApplications.ToDictionary(g => g.Title);
                // Thirteen built-in titles besides the Unity games. Adding or removing a title
                // changes this count.
                Assert.That(games.Values.OfType<SupportedApplication>().Count(g => !(g is SupportedUnityApplication)), Is.EqualTo(13));
                Assert.That(games["Adventure Game"], Is.InstanceOf<SupportedUnityApplication>());
                Assert.That(games["Assassin's Creed Origins"], Is.InstanceOf<UnsupportedApplication>());
                // Install detection can finish after data initialization, so poll with a limit.
                Assert.That(TestHost.WaitFor(() => games["Euro Truck Simulator 2"].IsInstalled && games["Arma 3"].IsInstalled, 20), Is.True);
                Assert.That(games["Euro Truck Simulator 2"].InstallDirectoryPath, Is.EqualTo(ets2));
                Assert.That(games["Arma 3"].InstallDirectoryPath, Is.EqualTo(Path.Combine(steam, "steamapps", "common", "Arma 3")));
                Assert.That(games["Arma 2"].IsInstalled, Is.False);

                // Process events flow only once the source has been started.
                container.Resolve<IProcessEventSource>().Start();
                // ArmA2OA belongs to the Operation Arrowhead entry, not to Arma 2.
                TestHost.StartGameProcess("ArmA2OA");
                Assert.That(TestHost.WaitFor(() => games["Arma 2 Operation Arrowhead"].IsProcessRunning), Is.True);
            }
        }
    }
}
