using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using NUnit.Framework;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Prerequisites;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ApplicationStatusCheck;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Messages;

namespace Tobii.Oem.Gaming.GameHub.Tests.Gui
{
    /// <summary>
    /// What a HID game's page shows about its devices, through the reporter the app's factory picks.
    /// The page itself is the presenter in the app; its HID settings view model holds WPF brushes,
    /// which Mono cannot load, so the messages are collected here instead.
    /// </summary>
    [TestFixture]
    public class GameStatusTests
    {
        private class Presenter : IStatusPresenter
        {
            public readonly List<object> Messages = new List<object>();

            public void Handle(HidMapperReadyMessage message) => Messages.Add(message);
            public void Handle(HidAppConfigurationFileReadyMessage message) => Messages.Add(message);
            public void Handle(HidConfigurationNeededMessage message) => Messages.Add(message);

            public T Last<T>() => Messages.OfType<T>().Last();
        }

        private class VJoyDriver : IVJoyDriverInstallationDetector
        {
            public event EventHandler<VJoyDriverInstallationDetectionEventArgs> Detected;
            public bool IsInstalled { get; private set; }

            public void Install() => Detected?.Invoke(this, new VJoyDriverInstallationDetectionEventArgs(IsInstalled = true));
        }

        // The test starts without a tracker, whatever tests before it left, and leaves none.
        [SetUp, TearDown]
        public void NoTracker()
        {
            Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", null);
        }

        [Test]
        public void VJoyGame_ShowsWhichDeviceBlocks_AndConfiguringTheVJoyDeviceClearsIt()
        {
            using (var container = GuiContainer.Build())
            {
                // The vJoy driver stand-in keeps devices other tests made: start with none assigned.
                container.Resolve<InfiniteScreenRegistryKey>().VJoyDeviceNumber = null;
                var game = container.Resolve<IEnumerable<ISupportedApplication>>().OfType<EuroTruckSimulator2>().Single();
                var presenter = new Presenter();
                var reporter = container.Resolve<IApplicationStatusReporterFactory>().CreateFromSupportedApplication(game, presenter);
                Assert.IsInstanceOf<HidApplicationStatusReporter>(reporter);
                reporter.Initialize();

                // No eye tracker: the tracker blocks; it needs no configuring.
                reporter.CheckApplicationStatus();
                Assert.That(presenter.Last<HidMapperReadyMessage>().IsReady, Is.False);
                Assert.That(presenter.Last<HidMapperReadyMessage>().Text, Is.EqualTo("Eye tracker is not ready"));
                Assert.That(presenter.Last<HidConfigurationNeededMessage>().IsNeeded, Is.False);
                Assert.That(presenter.Last<HidAppConfigurationFileReadyMessage>().IsReady, Is.False);
                Assert.That(presenter.Last<HidAppConfigurationFileReadyMessage>().Text, Is.EqualTo("Supported application configuration file missing message"));

                // A tracker: the vJoy device blocks until it is configured.
                TestHost.EyeTrackerSamples("0.5 0.5 0 0 0");
                reporter.CheckApplicationStatus();
                Assert.That(presenter.Last<HidMapperReadyMessage>().Text, Is.EqualTo("VJoy is not ready"));
                Assert.That(presenter.Last<HidMapperReadyMessage>().ConfigureButtonTitle, Is.EqualTo("Configure VJoy"));
                Assert.That(presenter.Last<HidConfigurationNeededMessage>().IsNeeded, Is.True);

                ((HidApplicationStatusReporter)reporter).Handle(new ConfigureHidMapperBlockingHidMessage());

                Assert.That(presenter.Last<HidConfigurationNeededMessage>().IsNeeded, Is.False);
                Assert.That(presenter.Last<HidConfigurationNeededMessage>().FailedAttemptTest, Is.Null);
                reporter.Shutdown();
            }
        }

        // The page shows its missing-driver note and hides the settings on MissingPrerequisites.
        [Test]
        public void VJoyGame_WithoutTheDriver_MissesItsPrerequisite_UntilTheDriverIsFound()
        {
            var driver = new VJoyDriver();
            using (var container = TestHost.Build(builder => builder.RegisterInstance(driver).As<IVJoyDriverInstallationDetector>()))
            {
                var game = container.Resolve<IEnumerable<ISupportedApplication>>().OfType<EuroTruckSimulator2>().Single();
                Assert.That(game.PrerequisiteStatus, Is.EqualTo(PrerequisiteStatus.MissingPrerequisites));
                var changed = false;
                game.PrerequisiteStatusChanged += () => changed = true;

                driver.Install();

                Assert.That(game.PrerequisiteStatus == PrerequisiteStatus.Ok && changed, Is.True);
            }
        }
    }
}
