using System.IO;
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
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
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
                File.WriteAllText(Path.Combine(TestHost.TempPath(@"hid/ets2/bin\win_x64"), "eurotrucks2.exe"), "");
                Assert.That(game.TrySetInstallLocation(new DirectoryInfo(gameFolder)), Is.True);
                game.IsEnabled = true;
                var settings = game.InfiniteScreenFeature.Settings;
                settings.GazeViewMode = GazeViewMode.HardLockedEyeView;
                settings.IsCenterViewOnDisableEnabled = true;
                settings.EnabledHotkeySettings = new KeyboardHotkeySettings(Key.F12);
                settings.EnabledHotkeyMode = EnableMode.Toggle;
                game.ActivateProcessMonitor();
                container.Resolve<IProcessEventSource>().Start();

                TestHost.StartGameProcess("eurotrucks2");

                var center = vJoy.Yaw.Range.Center;
                Assert.That(TestHost.WaitFor(() => vJoy.Yaw.Value > center + 1000), Is.True, "gaze right turns the view right");
                input.Press(Key.F12);
                Assert.That(TestHost.WaitFor(() => vJoy.Yaw.Value == center), Is.True, "toggled off, the view is centred");
                input.Press(Key.F12);
                Assert.That(TestHost.WaitFor(() => vJoy.Yaw.Value > center + 1000), Is.True, "toggled on again");
                game.InfiniteScreenFeature.Stop();
            }
        }
    }
}
