using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using Autofac;
using NUnit.Framework;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    public class UnityGameTests
    {
        [Test]
        public void ARunningUnityGameGetsItsFeatureSettingsThroughSharedMemoryAndTheLauncherItsProcessId()
        {
            // The mods folder: a launcher that writes down its argument, and the plug-in configuration
            // of the game shipped beside the app; the game's executable needs Unity's files beside it.
            var mods = TestHost.TempPath("unity/mods");
            var launched = Path.Combine(mods, "launched.txt");
            var launcher = Path.Combine(mods, "LauncherX64.exe");
            File.WriteAllText(launcher, "#!/bin/sh\necho \"$1\" > \"" + launched + "\"\n");
            // The script is run directly, so it needs the execute bit; waiting for chmod to exit
            // means the bit is set before the hub can call the launcher.
            Process.Start("chmod", "+x \"" + launcher + "\"").WaitForExit();
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "AdventureGame", "plugin.json"), Path.Combine(TestHost.TempPath("unity/mods/AdventureGame"), "plugin.json"));
            // StartGameProcess puts the game executable in TempPath("processes"), so Unity's
            // managed library goes under PluginHost_Data/Managed there; its content is left empty.
            File.WriteAllText(Path.Combine(TestHost.TempPath("processes/PluginHost_Data/Managed"), "UnityEngine.dll"), "");
            Environment.SetEnvironmentVariable("UNITYGAMEMODLAUNCHER_FOLDER", mods);
            using (var container = TestHost.Build())
            {
                var hub = container.Resolve<IGameHub>();
                // The variable is cleared after the hub is resolved but before Start, so the test
                // depends on the folder being taken up by then; later tests find it unset.
                Environment.SetEnvironmentVariable("UNITYGAMEMODLAUNCHER_FOLDER", null);
                hub.Start();
                // Start loads its data asynchronously; the wait is capped at 20 seconds and must
                // succeed before SupportedApplications is queried.
                Assert.That(hub.WaitForDataInitializedAsync().Wait(20000), Is.True);
                var game = (SupportedUnityApplication)hub.SupportedApplications.Single(g => g.Title == "Adventure Game");
                var cleanUi = game.SupportedFeatures.Single(f => f.Name == "Clean UI");
                var folder = TestHost.TempPath("unity/game");
                File.WriteAllText(Path.Combine(folder, "PluginHost.exe"), "");
                Directory.CreateDirectory(Path.Combine(folder, "PluginHost_Data"));
                Assert.That(game.TrySetInstallLocation(new DirectoryInfo(folder)), Is.True);
                game.IsEnabled = true;
                cleanUi.Enable();
                container.Resolve<IProcessEventSource>().Start();

                // A copy of sleep named PluginHost; its id is what the launcher must write.
                var process = TestHost.StartGameProcess("PluginHost");

                // The monitor activates the game before it counts the process as running. The shared
                // memory block is named after the game's plug-in folder.
                Assert.That(TestHost.WaitFor(() => game.IsProcessRunning), Is.True);
                Assert.That(ReadSettings("AdventureGame").CleanUi.Enabled, Is.True);
                Assert.That(TestHost.WaitFor(() => File.Exists(launched) && File.ReadAllText(launched).Trim() == process.Id.ToString()), Is.True);
                cleanUi.Disable();
                // Disabling a feature while the game runs updates the same block; Extended View
                // was never enabled, so it reads false.
                Assert.That(ReadSettings("AdventureGame").CleanUi.Enabled, Is.False);
                Assert.That(ReadSettings("AdventureGame").ExtendedView.Enabled, Is.False);
            }
        }

        [Test]
        public void TheMiscSettingsSavedForAGameAreAppliedBackIncludingGazeAware()
        {
            // Two separate settings objects, so only the dictionary carries the values from one
            // feature to the other.
            var saved = new MiscFeature(new GamePluginSettings()) { GazeAwareEnabled = true, CrosshairEnabled = true };
            var loaded = new MiscFeature(new GamePluginSettings());
            loaded.UpdateFeatureSettings(saved.FeatureSettingsAsDictionary());
            Assert.That(loaded.GazeAwareEnabled && loaded.CrosshairEnabled, Is.True);
        }

        private static GamePluginSettings ReadSettings(string name)
        {
            var size = Marshal.SizeOf(typeof(GamePluginSettings));
            // OpenExisting throws when no block of that name exists, so reading before activation
            // fails the test instead of returning defaults.
            using (var file = MemoryMappedFile.OpenExisting(name))
            using (var view = file.CreateViewAccessor(0, size))
            {
                var bytes = new byte[size];
                view.ReadArray(0, bytes, 0, size);
                // Pinning keeps the array in place while PtrToStructure reads from its address;
                // the finally releases the pin even if marshalling throws.
                var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                try
                {
                    return (GamePluginSettings)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(GamePluginSettings));
                }
                finally
                {
                    handle.Free();
                }
            }
        }
    }
}
