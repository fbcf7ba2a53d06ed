using System;
using System.IO;
using System.Linq;
using Autofac;
using Caliburn.Micro;
using NUnit.Framework;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Messages;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features;

namespace Tobii.Oem.Gaming.GameHub.Tests.Gui
{
    /// <summary>
    /// A game's page (SupportedApplicationDetailedViewModel), made by the factory the games list
    /// uses, for a Unity game.
    /// </summary>
    [TestFixture]
    public class GamePageTests
    {
        /// <summary>
        /// Each test gets a fresh container, disposed in TearDown, so games and messages do not
        /// carry over.
        /// </summary>
        private IContainer _container;
        private GuiContainer.Published _published;

        [SetUp]
        public void SetUp()
        {
            _container = GuiContainer.Build();
            // Collects what is published on the aggregator, so each test sees only its own
            // messages.
            _published = new GuiContainer.Published(_container.Resolve<IEventAggregator>());
        }

        [TearDown]
        public void TearDown()
        {
            _container.Dispose();
        }

        private SupportedApplicationDetailedViewModel Page(ISupportedApplication game)
        {
            return _container.Resolve<Func<ISupportedApplication, SupportedApplicationDetailedViewModel>>()(game);
        }

        [Test]
        public void EnableAndSave_WritesTheGameSettingsAndTellsTheLists()
        {
            var game = GuiContainer.UnityGame(_container, "Page Game", "AimAtGaze", "CleanUI");
            Assert.That(game.TrySetInstallLocation(GuiContainer.UnityGameFolder(game)), Is.True);
            var page = Page(game);

            Assert.That(page.FeatureViewModels.Select(f => f.GetType()), Is.EqualTo(new[] { typeof(AimAtGazeFeatureViewModel), typeof(CleanUiFeatureViewModel) }));
            Assert.That(page.ContentState, Is.EqualTo(DisplayableContent.Supported));
            Assert.That(page.IsGameToggleVisible && page.GameSettingsIsVisible, Is.True);

            page.IsSupportedApplicationEnabled = true;
            Assert.That(page.CanSaveSettingsButton, Is.True);
            // Saving clears the dirty state, so the button is disabled again.
            page.SaveSettingsButton();

            Assert.That(page.CanSaveSettingsButton, Is.False);
            Assert.That(_published.Messages.OfType<GameSettingsChangedMessage>().Single().Game, Is.SameAs(game));
            // The file is written per game title; WaitFor allows the write to finish after
            // SaveSettingsButton returns.
            var settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tobii", "InfiniteScreenTests", "Settings", "Page Game", "settings.json");
            Assert.That(TestHost.WaitFor(() => File.Exists(settingsFile)), Is.True);
            // Replace turns compact JSON into the spaced form, so either formatting matches.
            StringAssert.Contains("\"Enabled\": true", File.ReadAllText(settingsFile).Replace("\"Enabled\":true", "\"Enabled\": true"));
        }

        [Test]
        public void FeatureChange_MarksThePageDirty_AndLeavingThePageSavesIt()
        {
            var game = GuiContainer.UnityGame(_container, "Dirty Game", "AimAtGaze");
            var page = Page(game);
            ((IActivate)page).Activate();

            // Set to the opposite of the game's current value, so the change is real and marks the
            // page dirty.
            page.FeatureViewModels.Single().Enabled = !game.SupportedFeatures.Single().IsEnabled;
            Assert.That(page.CanSaveSettingsButton, Is.True);

            ((IDeactivate)page).Deactivate(false);

            Assert.That(page.CanSaveSettingsButton, Is.False);
            // Leaving a dirty page saves it, publishing exactly one change message.
            Assert.That(_published.Messages.OfType<GameSettingsChangedMessage>().Count(), Is.EqualTo(1));
        }

        // The HID status reporter tells the page (its presenter) whether the blocking device needs configuring; a
        // HID game's page holds WPF brushes, which Mono cannot load, so a Unity game's page takes the messages.
        [Test]
        public void ConfigurationNeeded_EnablesTheConfigureButtonUntilConfigured()
        {
            var page = Page(GuiContainer.UnityGame(_container, "Hid Game", "AimAtGaze"));

            page.Handle(new HidConfigurationNeededMessage { IsNeeded = true });
            Assert.That(page.CanConfigureBlockingHidButton, Is.True);
            page.Handle(new HidConfigurationNeededMessage { IsNeeded = false });
            Assert.That(page.CanConfigureBlockingHidButton, Is.False);
        }

        [Test]
        public void NotInstalledGame_DetectFindsNothing_DisablesItAndShowsAnAlert()
        {
            // Started as the app starts it, so the installed programs are known.
            var gameHub = _container.Resolve<IGameHub>();
            // Starting and waiting for initialization fills in the known installed programs that
            // detection relies on.
            gameHub.Start();
            Assert.That(gameHub.WaitForDataInitializedAsync().Wait(10000), Is.True);
            var game = GuiContainer.UnityGame(_container, "Missing Game", "AimAtGaze");
            game.IsEnabled = true;
            var page = Page(game);
            Assert.That(page.ContentState, Is.EqualTo(DisplayableContent.NotInstalled));
            Assert.That(page.IsGameToggleVisible, Is.False);

            // Detection finds no location, so the game is disabled and the alert string is
            // published.
            page.DetectSupportedApplicationPath();

            Assert.That(game.IsEnabled, Is.False);
            Assert.That(_published.Messages.OfType<string>().Single(), Is.EqualTo("Unable to detect game install location"));
        }
    }
}
