using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Linq;
using Autofac;
using NUnit.Framework;
using SharpDX.DirectInput;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Input;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.HidApis;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    /// <summary>
    /// End-to-end checks that a game's feature turns tracker samples into output-device values:
    /// vJoy axes, the FreeTrack shared memory block and the SimConnect camera.
    /// </summary>
    public class HidFeatureTests
    {
        [Test]
        public void AGameStartingMapsGazeToItsVJoyAxesAndTheHotkeyTogglesTheMapping()
        {
            TestHost.EyeTrackerSamples("0.9 0.5 0 0 0");
            using (var container = TestHost.Build())
            {
                var input = container.Resolve<FakeInput>();
                var vJoy = container.Resolve<VJoy>();
                vJoy.Configure();
                var game = container.Resolve<System.Collections.Generic.IEnumerable<ISupportedApplication>>().OfType<EuroTruckSimulator2>().Single();
                var gameFolder = TestHost.TempPath("hid/ets2");
                // The executable must exist in this subfolder of the game folder before
                // TrySetInstallLocation is called, or the assertion below fails.
                File.WriteAllText(Path.Combine(TestHost.TempPath(@"hid/ets2/bin\win_x64"), "eurotrucks2.exe"), "");
                Assert.That(game.TrySetInstallLocation(new DirectoryInfo(gameFolder)), Is.True);
                game.IsEnabled = true;
                var settings = game.InfiniteScreenFeature.Settings;
                settings.GazeViewMode = GazeViewMode.HardLockedEyeView;
                settings.IsCenterViewOnDisableEnabled = true;
                settings.EnabledHotkeySettings = new KeyboardHotkeySettings(Key.F12);
                settings.EnabledHotkeyMode = EnableMode.Toggle;
                // The monitor and the event source start before the process does, so the process
                // start is seen and activates the game.
                game.ActivateProcessMonitor();
                container.Resolve<IProcessEventSource>().Start();

                var process = TestHost.StartGameProcess("eurotrucks2");

                // Turning is judged as more than 1000 above the range centre, so small values near
                // the centre do not count as movement.
                var center = vJoy.Yaw.Range.Center;
                Assert.That(TestHost.WaitFor(() => vJoy.Yaw.Value > center + 1000), Is.True, "gaze right turns the view right");
                input.Press(Key.F12);
                // With IsCenterViewOnDisableEnabled set, toggling off must bring yaw back to
                // exactly the centre, not just near it.
                Assert.That(TestHost.WaitFor(() => vJoy.Yaw.Value == center), Is.True, "toggled off, the view is centred");
                input.Press(Key.F12);
                Assert.That(TestHost.WaitFor(() => vJoy.Yaw.Value > center + 1000), Is.True, "toggled on again");

                process.Kill();
                Assert.That(TestHost.WaitFor(() => !game.InfiniteScreenFeature.IsRunning), Is.True, "the game closing stops the mapping");
            }
        }

        [Test]
        public void GazeInADeadZoneBringsTheViewToAStop()
        {
            TestHost.EyeTrackerSamples("0.9 0.5 0 0 0");
            using (var container = TestHost.Build())
            {
                var vJoy = container.Resolve<VJoy>();
                vJoy.Configure();
                var game = container.Resolve<System.Collections.Generic.IEnumerable<ISupportedApplication>>().OfType<EuroTruckSimulator2>().Single();
                var settings = game.InfiniteScreenFeature.Settings;
                settings.GazeViewMode = GazeViewMode.HardLockedEyeView;
                // A zero stop time lets the view stop inside the dead zone without waiting.
                settings.DeadZoneStopTime = 0;
                // The right fifth of the screen, where the gaze is.
                settings.DeadZones.Add(new RectangularDeadZone(1000, 1000, 0.2, DeadZoneScaleType.ScreenProportional, 1, DeadZoneScaleType.ScreenProportional,
                    0, DeadZoneHorizontalAlignment.Right, DeadZoneScaleType.ScreenProportional, 0, DeadZoneVerticalAlignment.Top, DeadZoneScaleType.ScreenProportional));

                game.Activate(null);
                // The mapping runs for a while inside the dead zone before yaw is sampled, so a
                // centred value means it stayed stopped.
                System.Threading.Thread.Sleep(300);
                var yawInDeadZone = vJoy.Yaw.Value;
                // Removing the dead zone while active shows the gaze was there all along; only the
                // dead zone held the view.
                settings.DeadZones.Clear();
                var movesOutside = TestHost.WaitFor(() => vJoy.Yaw.Value > vJoy.Yaw.Range.Center + 1000);
                game.Deactivate(null);

                // Both asserts run after Deactivate on values captured earlier, so the game is
                // always deactivated even if one fails.
                Assert.That(yawInDeadZone, Is.EqualTo(vJoy.Yaw.Range.Center));
                Assert.That(movesOutside, Is.True);
            }
        }

        [Test]
        public void AGazeCurveWithItsInflectionPointAtTheEndStillTurnsTheView()
        {
            TestHost.EyeTrackerSamples("0.9 0.5 0 0 0");
            using (var container = TestHost.Build())
            {
                var vJoy = container.Resolve<VJoy>();
                vJoy.Configure();
                var game = container.Resolve<System.Collections.Generic.IEnumerable<ISupportedApplication>>().OfType<EuroTruckSimulator2>().Single();
                var settings = game.InfiniteScreenFeature.Settings;
                settings.GazeViewMode = GazeViewMode.HardLockedEyeView;
                // A stored curve may hold 1, the largest inflection point the curve takes.
                settings.GazeViewSensitivityGradient.InflectionPoint = 1.0;

                game.Activate(null);
                var turnsRight = TestHost.WaitFor(() => vJoy.Yaw.Value > vJoy.Yaw.Range.Center + 1000);
                game.Deactivate(null);

                Assert.That(turnsRight, Is.True);
            }
        }

        [Test]
        public void AFreeTrackGamePublishesTheHeadPoseInTheFreeTrackSharedMemory()
        {
            TestHost.EyeTrackerSamples("0.5 0.5 30 0 0");
            using (var container = TestHost.Build())
            {
                // With the game's default view modes (look around, rotate only).
                var game = container.Resolve<System.Collections.Generic.IEnumerable<ISupportedApplication>>().OfType<Arma3>().Single();

                game.Activate(null);
                var published = TestHost.WaitFor(() => ReadFreeTrack().Yaw > 0.01f);
                game.Deactivate(null);

                Assert.That(published, Is.True);
                // Read after Deactivate: stopping must leave a centred yaw in the block, not the
                // last pose.
                Assert.That(ReadFreeTrack().Yaw, Is.EqualTo(0).Within(0.001), "stopping centres the published pose");
            }
        }

        [Test]
        public void ASimConnectGameMovesTheSimulatorCameraByTheHeadPose()
        {
            // Assume marks the test inconclusive rather than failed when the native library was
            // not built.
            Assume.That(File.Exists(Path.Combine(TestContext.CurrentContext.TestDirectory, "libTobii.Oem.Gaming.SimConnectNativeAdapter.so")),
                "the SimConnect adapter stand-in is built where gcc is installed");
            TestHost.EyeTrackerSamples("0.5 0.5 30 0 0");
            using (var container = TestHost.Build())
            {
                var game = container.Resolve<System.Collections.Generic.IEnumerable<ISupportedApplication>>().OfType<Prepar3D>().Single();
                var settings = game.InfiniteScreenFeature.Settings;
                settings.HeadViewMode = HeadViewMode.Track6DoF;
                settings.GazeViewMode = GazeViewMode.FreeView;
                var camera = new float[6];

                game.Activate(null);
                // The native call must report a positive result before camera[5] is read; until
                // then the array holds nothing written.
                var moved = TestHost.WaitFor(() => StandIn_LastCamera(camera) > 0 && camera[5] > 1);
                game.Deactivate(null);

                Assert.That(moved, Is.True, "heading follows the head yaw");
                // Reread after Deactivate, so camera[5] shows the last camera sent.
                StandIn_LastCamera(camera);
                Assert.That(camera[5], Is.EqualTo(0).Within(0.001), "stopping centres the camera");
            }
        }

        [DllImport("Tobii.Oem.Gaming.SimConnectNativeAdapter.dll")]
        private static extern int StandIn_LastCamera(float[] camera);

        /// <summary>
        /// OpenExisting throws if no block of this name exists, so this is only called once the
        /// game is active.
        /// </summary>
        private static FreeTrackData ReadFreeTrack()
        {
            using (var file = MemoryMappedFile.OpenExisting("FT_SharedMem"))
            using (var view = file.CreateViewAccessor())
            {
                // The block is read as one FreeTrackData from offset 0, so the struct layout must
                // match what is written.
                view.Read(0, out FreeTrackData data);
                return data;
            }
        }
    }
}
