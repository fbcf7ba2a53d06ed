using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autofac;
using NUnit.Framework;
using SharpDX.DirectInput;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Input.Hotkeys;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    /// <summary>
    /// Hotkey matching, capture of new hotkeys, and the enable modes driven by a hotkey.
    /// </summary>
    public class HotkeyTests
    {
        [Test]
        public void AHotkeyFiresOnlyWhileItsModifiersAreHeld()
        {
            using (var container = TestHost.Build())
            {
                var input = container.Resolve<FakeInput>();
                var settings = new KeyboardHotkeySettings(Key.F);
                settings.ModifierKeys.Add(Key.LeftControl);
                var hotkey = container.Resolve<SettingsToMasterTypeFactory>().CreateMasterTypeFromSettings<HotkeySettings, IHotkey>(settings);
                var triggered = 0;
                hotkey.HotkeyTriggered += (sender, e) => triggered++;

                // This first press, without Control held, must not fire; a count of 1 proves only
                // the second press did.
                input.Press(Key.F);
                input.Down(Key.LeftControl);
                input.Press(Key.F);

                Assert.That(hotkey, Is.InstanceOf<KeyboardHotkey>());
                Assert.That(triggered, Is.EqualTo(1));
            }
        }

        [Test]
        public void CapturingAHotkeyTakesTheReleasedKeyWithTheKeysStillHeldAsModifiers()
        {
            using (var container = TestHost.Build())
            {
                var input = container.Resolve<FakeInput>();
                var spawner = container.Resolve<IHotkeySpawner>();
                var spawned = new List<HotkeySettings>();
                spawner.NewHotkeySpawned += (sender, e) => spawned.Add(e.NewHotkey);

                spawner.StartCapturing();
                // Down leaves Shift held while G goes down and up, so G is the activator and Shift
                // the only modifier.
                input.Down(Key.LeftShift);
                input.Press(Key.G);
                spawner.StopCapturing();
                // Pressed after capturing stopped, H must add no hotkey, or Single below throws.
                input.Press(Key.H);

                var hotkey = (KeyboardHotkeySettings)spawned.Single();
                Assert.That(hotkey.ActivatorKey, Is.EqualTo(Key.G));
                Assert.That(hotkey.ModifierKeys, Is.EqualTo(new[] { Key.LeftShift }));
            }
        }

        [Test]
        public void InHoldToEnableModeTheViewFollowsTheGazeOnlyWhileTheHotkeyIsHeld()
        {
            TestHost.EyeTrackerSamples("0.9 0.5 0 0 0");
            using (var container = TestHost.Build())
            {
                var input = container.Resolve<FakeInput>();
                var vJoy = container.Resolve<VJoy>();
                vJoy.Configure();
                var game = container.Resolve<IEnumerable<ISupportedApplication>>().OfType<EuroTruckSimulator2>().Single();
                var settings = game.InfiniteScreenFeature.Settings;
                settings.GazeViewMode = GazeViewMode.HardLockedEyeView;
                settings.EnabledHotkeySettings = new KeyboardHotkeySettings(Key.LeftAlt);
                settings.EnabledHotkeyMode = EnableMode.HoldHotkeyToEnable;
                var center = vJoy.Yaw.Range.Center;

                game.Activate(null);
                // The wait shows yaw stays centred while the hotkey is not held, even though gaze
                // is available.
                System.Threading.Thread.Sleep(300);
                var yawBeforeHolding = vJoy.Yaw.Value;
                input.Down(Key.LeftAlt);
                var movesWhileHeld = TestHost.WaitFor(() => vJoy.Yaw.Value > center + 1000);
                input.Up(Key.LeftAlt);
                // Releasing must return yaw exactly to the centre, not leave it where it was.
                var centredOnRelease = TestHost.WaitFor(() => vJoy.Yaw.Value == center);
                game.Deactivate(null);

                Assert.That(yawBeforeHolding, Is.EqualTo(center));
                Assert.That(movesWhileHeld, Is.True);
                Assert.That(centredOnRelease, Is.True);
            }
        }

        [Test]
        public void TheHotkeyModeComboShowsEachModeByItsDescription()
        {
            // The view's combo shows its EnableMode items through the enum's type converter.
            var converter = TypeDescriptor.GetConverter(typeof(EnableMode));
            // Order matters: the expected strings are compared element by element with these three
            // modes.
            Assert.That(new[] { EnableMode.Toggle, EnableMode.HoldToEnable, EnableMode.HoldToDisable }.Select(m => converter.ConvertToString(m)),
                Is.EqualTo(new[] { "Toggle", "Hold to enable", "Hold to disable" }));
        }
    }
}
