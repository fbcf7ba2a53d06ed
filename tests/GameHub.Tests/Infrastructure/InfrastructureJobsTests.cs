using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using Autofac;
using NUnit.Framework;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Core.Statistics;
using Tobii.GameHub.Domain.HidApis;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.ElevatedExecution;
using Tobii.GameHub.Games.SupportedApplications;
using Tobii.GameHub.Infrastructure.Input;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Infrastructure.Statistics;
using Tobii.GameHub.Infrastructure.Tobii;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;
using Tobii.GameHub.Next.Infrastructure.Statistics;

namespace Tobii.GameHub.Tests.Infrastructure
{
    /// <summary>The infrastructure's jobs, each through the modules as the app registers them.</summary>
    [NonParallelizable]
    public class InfrastructureJobsTests
    {
        private InfrastructureHarness _h;

        [SetUp]
        public void SetUp() => _h = new InfrastructureHarness();

        [TearDown]
        public void TearDown() => _h.Dispose();

        private string[] StatisticsLines()
        {
            var path = _h.Resolve<IUsageStatistics>().GetFullDbPath;
            // An empty array when no file exists yet, so callers can filter without a check.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        [Test]
        public void TrackerStatusAndCapabilityReachTheStoreAndTheTrackerIdTheStatistics()
        {
            _h.StandIn("EYETRACKER_STANDIN", "0.5 0.5 0 0 0");
            // Statistics are enabled before the tracker is resolved, so the model line written on
            // its first status check is recorded.
            _h.Resolve<IStatisticsSetup>().EnableStatistics(true);

            // Its first status check runs when the tracker is created.
            var tracker = _h.Resolve<ITobiiTracker>();

            var status = _h.WaitFor(s => s.TrackerStatus.IsAnyTrackerConnected).TrackerStatus;
            Assert.That(status.Capability, Is.EqualTo(new TrackerCapability(true, true, false)));
            // The statistics line is tab-separated.
            Assert.That(StatisticsLines().Last(), Does.Contain("\teyetracker.model\tSTANDIN\tSTANDIN-0001"));

            // With the variable cleared, the next Update finds no tracker.
            Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", null);
            tracker.Update();

            // The store keeps the last known capability.
            Assert.That(_h.WaitFor(s => s.TrackerStatus.IsNoTrackerConnected).TrackerStatus.Capability, Is.EqualTo(status.Capability));
        }

        [Test]
        public void UsageStatisticsAreRecordedOnceAllowed()
        {
            var recorder = _h.Resolve<IStatisticsRecorder>();
            // A key unique to each run keeps lines from earlier runs out of the match.
            var key = "infra.test." + Guid.NewGuid().ToString("N");

            // This is recorded before statistics are enabled, so it is dropped.
            recorder.Record(key, "before");
            _h.Resolve<IStatisticsSetup>().EnableStatistics(true);
            recorder.Record(key, "after", 2);

            // The third tab field joins value and count with a comma: "after" and 2 give
            // "after,2".
            Assert.That(StatisticsLines().Where(l => l.Contains(key)).Select(l => l.Split('\t')[2]), Is.EqualTo(new[] { "after,2" }));
        }

        [Test]
        public void AGameProcessActivatesTheGameAndExtendedViewTurnsTheHeadPoseIntoItsOutput()
        {
            if (!File.Exists("/bin/sleep"))
                Assert.Ignore("needs a program to run as the game");
            var exe = _h.File("", "games", "X-Plane 12", "X-Plane.exe");
            // A real program is copied under the game's executable name, so a process with that
            // path actually runs.
            File.Copy("/bin/sleep", exe, true);
            // The game is found through this uninstall entry's DisplayName and InstallLocation.
            _h.Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\InfraTestsXPlane", ("DisplayName", "X-Plane 12"), ("InstallLocation", Path.GetDirectoryName(exe)));
            _h.StandIn("EYETRACKER_STANDIN", "0.5 0.5 20 0 0");
            Process game = null;
            try
            {
                var games = _h.Resolve<ISupportedApplicationRepository>();
                // Wait returns false on timeout, so the test fails rather than hangs.
                Assert.That(games.RefreshAsync().Wait(InfrastructureHarness.Wait), Is.True);
                var xplane = games.GetAll().OfType<XPlane12>().Single();
                Assert.That(xplane.ExtendedViewFeature.BlockingHid.Configure(), Is.EqualTo(HidConfigureResult.Success));
                // What the app starts: the process monitor, the tracker and input threads.
                foreach (var part in _h.Resolve<System.Collections.Generic.IEnumerable<IRunAtStartup>>())
                    part.Run();

                // The argument 60 keeps the process alive longer than Wait.
                game = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });

                InfrastructureHarness.Eventually(() => xplane.IsActivated && xplane.ExtendedViewFeature.IsRunning, "the game activated");
                // Opened only after activation is seen; OpenExisting throws if the mapping does
                // not exist yet.
                using (var memory = MemoryMappedFile.OpenExisting("TobiiXPlaneData_SharedMem_12"))
                using (var view = memory.CreateViewAccessor())
                    InfrastructureHarness.Eventually(() =>
                    {
                        view.Read(0, out SharedMemoryExtendedViewData data);
                        return data.Yaw > 20f;
                    }, "the head turned to the right reaches the X-Plane output");

                game.Kill();
                InfrastructureHarness.Eventually(() => !xplane.IsActivated && !xplane.ExtendedViewFeature.IsRunning, "the game deactivated");
            }
            finally
            {
                // Kills the process when an assertion fails before Kill is reached.
                if (game != null && !game.HasExited) game.Kill();
            }
        }

        [Test]
        public void AGamepadHotkeyIsCapturedAndFiresItsActionUnlessHotkeysAreSuspended()
        {
            // Each Refresh reads the next line.
            _h.StandIn("XINPUT_STANDIN", "None", "A", "None", "A", "None", "A");
            var gamepad = _h.Resolve<XInputController>();
            var relay = _h.Resolve<IHotkeyRelay>();
            var target = new Target();

            relay.SetHotkeyFor(target, false);
            // Three polls read None, A, None: a full press and release of A ends the capture.
            for (var poll = 0; poll < 3; poll++) gamepad.Refresh();
            relay.Apply();

            Assert.That(target.HotkeySettings.Activator, Is.EqualTo(new HotkeyComponent.XInputController(XInputControllerButton.A)));

            var hotkey = _h.Resolve<IHotkeyFactory>().CreateHotkey(target.HotkeySettings);
            var fired = 0;
            hotkey.HotkeyTriggered += (_, _) => fired++;
            // The fourth line presses A, which fires once.
            gamepad.Refresh();
            Assert.That(fired, Is.EqualTo(1));

            // The fifth line releases A, so the sixth is a new press that is ignored only because
            // hotkeys are suspended.
            gamepad.Refresh();
            _h.HotkeySuspension.AreHotkeysSuspended = true;
            gamepad.Refresh();
            Assert.That(fired, Is.EqualTo(1), "suspended");
        }

        [Test]
        public void ATriggerPressesPastItsDeadZoneAndAButtonHeldWhileCapturingBecomesTheModifier()
        {
            // buttons, left trigger (raw 0..255, 1% dead zone), right trigger, left stick x
            _h.StandIn("XINPUT_STANDIN", "None", "None 2", "None 3 0 16383", "None", "A", "A+B", "A", "None");
            var gamepad = _h.Resolve<XInputController>();
            var spawner = _h.Resolve<IHotkeySpawner>();
            HotkeySettings spawned = null;
            spawner.NewHotkeySpawned += (_, e) => spawned = e.NewHotkey;

            gamepad.Refresh();
            // The second line's left trigger of 2 is below 1% of 255 (2.55), so nothing is
            // pressed.
            gamepad.Refresh();
            Assert.That(gamepad.PressedButtons, Is.Empty, "inside the dead zone");
            // The third line's trigger of 3 passes the dead zone.
            gamepad.Refresh();
            Assert.That(gamepad.PressedButtons, Is.EqualTo(new[] { XInputControllerButton.LeftTrigger }));
            // With a 15% stick dead zone, 16383 maps to (16383 − 4914.9) / (32766 − 4914.9) ≈
            // 0.4118.
            Assert.That(gamepad.LeftStickPositionNormalized.X, Is.EqualTo((16383 - 0.15f * 32766) / (32766 - 0.15f * 32766)).Within(1e-4));

            // The fourth line releases the trigger before capture starts.
            gamepad.Refresh();
            spawner.StartCapturing();
            // Four polls read A, A+B, A, None. B is pressed and released while A is held, so B
            // becomes the activator and A the modifier.
            for (var poll = 0; poll < 4; poll++) gamepad.Refresh();

            Assert.That(spawned.Activator, Is.EqualTo(new HotkeyComponent.XInputController(XInputControllerButton.B)));
            Assert.That(spawned.Modifiers, Is.EqualTo(new[] { new HotkeyComponent.XInputController(XInputControllerButton.A) }));
        }

        [Test]
        public void AutostartIsSwitchedOnAndOffInTheRegistry()
        {
            // Enabling names the app's executable, so it runs where an entry assembly is.
            var domain = AppDomain.CreateDomain("app", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Executing the runner's assembly makes it the new domain's entry assembly. What
                // this run with no arguments does is not asserted.
                domain.ExecuteAssembly(typeof(ElevatedExecutionRunner).Assembly.Location, new string[0]);
                domain.DoCallBack(SwitchAutostart);
                // Each entry reads ValueExists, ShouldStartAsHidden and the Run value. After
                // Disable the value is missing, so GetValue's default "" leaves a trailing space.
                Assert.That(domain.GetData("result"), Is.EqualTo(new[]
                {
                    $"True True \"{typeof(ElevatedExecutionRunner).Assembly.Location}\" -hidden",
                    $"True False \"{typeof(ElevatedExecutionRunner).Assembly.Location}\"",
                    "False False ",
                }));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Runs inside the other domain; its result comes back through that domain's data slot.
        /// </summary>
        private static void SwitchAutostart()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<Tobii.GameHub.Infrastructure.AutofacModule>();
            using (var container = builder.Build())
            {
                var autostart = container.Resolve<IAutostartRegistryKey>();
                string State() => $"{autostart.ValueExists} {autostart.ShouldStartAsHidden} " +
                                  Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "Tobii GameHub", "");
                autostart.Enable(true);
                var hidden = State();
                autostart.Enable(false);
                var shown = State();
                autostart.Disable();
                AppDomain.CurrentDomain.SetData("result", new[] { hidden, shown, State() });
            }
        }

        /// <summary>The view model a hotkey is captured for.</summary>
        private sealed class Target : IHotkeyTarget
        {
            /// <summary>
            /// Starts unassigned, so the relay has to capture a new hotkey.
            /// </summary>
            public HotkeySettings HotkeySettings { get; private set; } = new UnassignedHotkeySettings();

            /// <summary>
            /// Accepts any hotkey unchanged and gives no warning.
            /// </summary>
            public HotkeySettings Verify(HotkeySettings hotkeySettings, out string hotkeyWarning)
            {
                hotkeyWarning = null;
                return hotkeySettings;
            }

            public void SetHotkey(HotkeySettings hotkeySettings) => HotkeySettings = hotkeySettings;
        }
    }
}
