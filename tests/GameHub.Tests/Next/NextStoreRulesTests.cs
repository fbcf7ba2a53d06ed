using System;
using System.IO;
using System.Linq;
using AbreVinci.Embryo.ReactiveUI;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.ViewModels;
using static Tobii.GameHub.Tests.Next.NextHarness;

namespace Tobii.GameHub.Tests.Next
{
    public class NextStoreRulesTests
    {
        /// <summary>
        /// Reads only the Aim at Gaze flag, so the dispatch waits below can tell the profile's
        /// value (on) from the drifted one (off).
        /// </summary>
        private static bool AimAtGaze(GameSettings settings) =>
            settings.FeatureSettings[FeatureId.UnityAimAtGaze].IsEnabled;

        [Test]
        public void ImportIsFullForACurrentFormatFileWithEveryFeatureAndRefusedWithNoneInCommon()
        {
            using var h = new NextHarness();
            h.SelectGame();
            var current = Path.Combine(h.Root, "Exported.json");
            // A current-format file: "$version" plus camelCase "featureSettings" keyed by feature
            // name. Its file name without extension, "Exported", becomes the profile name.
            NextStoreJobsTests.Write(current, @"{ ""gameId"": 21479, ""$version"": ""3.0.0.0"", ""featureSettings"": {
                ""UnityAimAtGaze"": { ""isEnabled"": false },
                ""ThirdPersonCamera"": { ""isEnabled"": true, ""isOrbital"": false, ""distance"": 10.0, ""isRollEnabled"": true, ""isHeadPositionEnabled"": true } } }");
            var id = new GameSettingsProfileId(Guid.NewGuid());
            // Dispatch returns once the predicate holds. The new id shows up among the profiles
            // only after the import job has finished.
            var state = h.Dispatch(new Message.ImportProfile(current, id), s => s.GameSettingsProfiles.ContainsKey(id));
            Assert.That(state.GameSettingsProfiles[id].Name, Is.EqualTo("Exported"));
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.ProfileImported>());
            Assert.That(((FeatureSettings.ThirdPersonCamera)state.GameSettings[Game].FeatureSettings[FeatureId.ThirdPersonCamera]).Distance,
                Is.EqualTo(10f));

            var foreign = Path.Combine(h.Root, "Foreign.json");
            // An older-shaped file (Version, GameId, a Features array) that has nothing in common
            // with the current format. The only outcome waited for is the ProfileNotImported
            // toast.
            NextStoreJobsTests.Write(foreign, @"{ ""Version"": ""2.8.1.0"", ""GameId"": 21479, ""Features"": [{ ""Id"": ""ZoomAtGaze"" }] }");
            state = h.Dispatch(new Message.ImportProfile(foreign, new GameSettingsProfileId(Guid.NewGuid())),
                s => ShownToast(s, Game).Info is ToastInfo.ProfileNotImported);
            // One save in total: the refused file never issued a save command.
            Assert.That(h.CommandCount<Command.SaveImportedProfileAsync>(), Is.EqualTo(1));
            // The refused import must leave the profile set as the first import left it.
            Assert.That(state.GameSettingsProfiles.Keys, Is.EqualTo(new[] { id }));
        }

        [Test]
        public void SettingsThatDriftFromTheProfileOfferToDiscardOrSaveToTheProfile()
        {
            using var h = new NextHarness();
            var profileId = h.WriteProfile("Aim", aimAtGaze: true);
            h.SelectGame(profileId);

            // Aim off differs from the profile's aim on, and that difference is what raises the
            // SettingsChangedFromProfile toast.
            var state = h.Dispatch(new Message.UpdateSettingsFromLegacy(Settings(Game, aimAtGaze: false)),
                s => ShownToast(s, Game)?.Info is ToastInfo.SettingsChangedFromProfile);
            // The action names the shown toast by its Id. Discarding puts the settings back to the
            // profile's value, so the wait ends when aim is on again.
            state = h.Dispatch(new Message.DiscardInSettingsChangedFromProfileToast(Game, ShownToast(state, Game).Id),
                s => AimAtGaze(s.GameSettings[Game]));
            Assert.That(ShownToast(state, Game), Is.Null);

            // The discard restored the profile's value, so the same drift has to be caused again.
            state = h.Dispatch(new Message.UpdateSettingsFromLegacy(Settings(Game, aimAtGaze: false)),
                s => ShownToast(s, Game)?.Info is ToastInfo.SettingsChangedFromProfile);
            // Saving copies the drifted value into the profile instead of reverting the settings.
            state = h.Dispatch(new Message.SaveToProfileInSettingsChangedFromProfileToast(Game, ShownToast(state, Game).Id),
                s => !s.GameSettingsProfiles[profileId].FeatureSettings[FeatureId.UnityAimAtGaze].IsEnabled);
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.ProfileUpdated>());
            // Profile files are named "gameId.profileGuid.profile.json". Reading the file proves
            // the change was written to disk, not only to state.
            var file = Path.Combine(h.SettingsPath, $"21479.{profileId.Value}.profile.json");
            Assert.That((bool)JObject.Parse(File.ReadAllText(file))["featureSettings"]["UnityAimAtGaze"]["isEnabled"], Is.False);
        }

        [Test]
        public void TheProfileListAndDialogViewModelsFollowTheStore()
        {
            using var h = new NextHarness();
            // Written as "b" then "A", but the list below is ordered by name, not by write order.
            var b = h.WriteProfile("b", aimAtGaze: true);
            var a = h.WriteProfile("A", aimAtGaze: true);
            h.SelectGame(b, a);
            var windows = new FakeWindowFactory();
            // ImmediateScheduler runs scheduled work at once on the calling thread. Store changes
            // still arrive later, hence the Eventually waits.
            var ui = new UserInterface(new ViewModelFactory(h.Program, h.Program),
                new ReactiveViewModelHost(System.Reactive.Concurrency.ImmediateScheduler.Instance, false), windows, h.Program, h.Program);

            var list = ui.GetProfileList(Game);
            Assert.That(list.Profiles.Select(p => p.Name), Is.EqualTo(new[] { "A", "b" }));
            Assert.That(list.CurrentProfile.Name, Is.EqualTo("b"));
            // Switching the current profile goes through the store, so the list catches up later.
            list.CurrentProfileId = a;
            Eventually(() => list.CurrentProfile.Name == "A");

            list.EditCurrentProfile.Execute(null);
            Eventually(() => windows.Window?.Shown == true);
            var dialog = (ProfileSettingsDialogViewModel)windows.Window.Content;
            Assert.That(dialog.Name, Is.EqualTo("A"));
            // Save stays disabled until the dialog differs from the stored profile.
            Assert.That(dialog.Save.CanExecute(null), Is.False, "nothing changed yet");
            dialog.Name = "z";
            Eventually(() => dialog.Name == "z" && dialog.Save.CanExecute(null));
            dialog.Save.Execute(null);
            // Saving closes the window, and the renamed "z" now sorts after "b".
            Eventually(() => windows.Window.IsClosed && list.Profiles.Select(p => p.Name).SequenceEqual(new[] { "b", "z" }));
        }

        /// <summary>
        /// Keeps the last window created and builds its view model at once, so the test can read
        /// the dialog.
        /// </summary>
        private sealed class FakeWindowFactory : IReactiveWindowFactory
        {
            public FakeWindow Window;

            public IReactiveWindow CreateWindow<TViewModel>(string windowName, Func<TViewModel> createViewModel) =>
                Window = new FakeWindow(createViewModel());
        }

        /// <summary>
        /// Records only Show and Close as flags; Closed is never raised.
        /// </summary>
        private sealed class FakeWindow : IReactiveWindow
        {
            public FakeWindow(object content) => Content = content;
            public bool Shown, IsClosed;
            public object Content { get; }
            public event EventHandler Closed;
            public void Show() => Shown = true;
            public void Hide() { }
            public void Close() => IsClosed = true;
        }
    }
}
