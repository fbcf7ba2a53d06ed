/*
 * Drives the state store through whole jobs by dispatching the messages the desktop app and its
 * adapters send, then waiting on the harness's state stream, its recorded commands, the fake
 * endpoint's call count, the statistics recorder and the files under the harness's temp root. Each
 * test builds its own NextHarness, which can seed files under the root through a callback before
 * the store starts. Time-based behaviour (autosave, timed toasts, settled statistics) is driven by
 * Advance on the harness's clock. Writes that the app finishes later are polled with Eventually
 * and TryReadJson, so a test never reads a half-written file.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.FileSystem.InMemory;
using static Tobii.GameHub.Tests.Next.NextHarness;

namespace Tobii.GameHub.Tests.Next
{
    /// <summary>
    /// The state store's jobs, each driven through messages as the desktop app and its adapters send them.
    /// </summary>
    public class NextStoreJobsTests
    {
        private static TimeSpan Seconds(double s) => TimeSpan.FromSeconds(s);

        /// <summary>
        /// Indexes the feature dictionary directly, so it is only used on settings that carry the
        /// UnityAimAtGaze feature.
        /// </summary>
        private static bool AimAtGaze(GameSettings settings) =>
            settings.FeatureSettings[FeatureId.UnityAimAtGaze].IsEnabled;

        [Test]
        public void GameCatalogueComesOnlineWhenAskedOrUncachedElseFromTheCacheElseTheEmbeddedList()
        {
            // One game with id 7, whose release is 86400 seconds, one day after the Unix epoch,
            // which is the ReleaseDate asserted below.
            const string online = "{\"hits\":[{\"id\":7,\"title\":\"Seven\",\"dates\":{\"release\":86400}}]}";
            using (var h = new NextHarness())
            {
                // No cache file exists yet, so the server is asked, yet the games returned are the
                // embedded entries (Arma 3 for Game, 96191 for X-Plane 12).
                var loaded = h.Expect<Message.OnGameInfosLoaded>(new Message.LoadGameInfos());
                Assert.That(h.Endpoint.Calls, Is.EqualTo(1), "no cache yet: the server is asked");
                Assert.That(loaded.GameInfos.Single(g => g.Id == Game).Title, Is.EqualTo("Arma 3"));
                Assert.That(loaded.GameInfos.Single(g => g.Id.Value == 96191).Title, Is.EqualTo("X-Plane 12"));

                // With content set the server's single game replaces the list, and this answer is
                // also written to the cache that the third load falls back to.
                h.Endpoint.Content = online;
                loaded = h.Expect<Message.OnGameInfosLoaded>(new Message.LoadGameInfos());
                Assert.That(loaded.GameInfos.Single().ReleaseDate, Is.EqualTo(DateTimeOffset.FromUnixTimeSeconds(86400)));
                Assert.That(h.WaitFor(s => s.GameInfos.Count == 1).GameInfos.Keys, Is.EqualTo(new[] { new GameId(7) }));

                // A null content makes the server call fail; the call count still rises to 3, and
                // the result is the cached "Seven", not the embedded list.
                h.Endpoint.Content = null;
                loaded = h.Expect<Message.OnGameInfosLoaded>(new Message.LoadGameInfos());
                Assert.That(h.Endpoint.Calls, Is.EqualTo(3), "a refresh asks the server");
                Assert.That(loaded.GameInfos.Single().Title, Is.EqualTo("Seven"), "the server failed: the cache");
            }

            // The seeding callback writes the cache before the store starts, so a first load finds
            // it and never calls the endpoint.
            using (var h = new NextHarness(root => Write(Path.Combine(root, "cache", "cachedGamesList.json"), online)))
            {
                var loaded = h.Expect<Message.OnGameInfosLoaded>(new Message.LoadGameInfos());
                Assert.That(h.Endpoint.Calls, Is.EqualTo(0), "a first load with a cache stays offline");
                Assert.That(loaded.GameInfos.Single().Title, Is.EqualTo("Seven"));
            }
        }

        [Test]
        public void MigrationTurnsOldGameFoldersIntoSettingsAndProfileFiles()
        {
            using var h = new NextHarness(root =>
            {
                // An old per-game folder named by title: one executable, the current profile
                // "Sniper", Extended View with head roll, and a keyboard hotkey for that profile
                // given as raw key numbers.
                Write(Path.Combine(root, "Settings", "Arma 3", "settings.json"), @"{
                    ""GameExecutablePaths"": [""C:\\Games\\arma3.exe""], ""Enabled"": true, ""CurrentProfile"": ""Sniper"",
                    ""Features"": [{ ""Id"": ""TGI Extended View"", ""Enabled"": true,
                                     ""FeatureSettings"": [{ ""Id"": ""EnableHeadRoll"", ""Value"": true }] }],
                    ""ProfileHotkeySettings"": { ""Sniper"": { ""HotkeyType"": ""KeyboardHotkeySettings"",
                                                               ""ActivationKey"": 30, ""ModifierKeys"": [29] } } }");
                // The profile file turns Extended View off, which is how the migrated profile's
                // feature settings are told apart from the game's below.
                Write(Path.Combine(root, "Settings", "Arma 3", "profiles", "Sniper.json"),
                    @"{ ""Features"": [{ ""Id"": ""TGI Extended View"", ""Enabled"": false }] }");
                // A folder whose title matches no known game; the file count below shows it
                // produces no output file.
                Write(Path.Combine(root, "Settings", "Not A Known Game", "settings.json"), "{}");
            });

            h.Expect<Message.OnRunMigrationsCompleted>(new Message.RunMigrations());
            // Exactly two files: the Arma 3 settings named by its game id, and its one migrated
            // profile.
            Assert.That(Directory.GetFiles(h.SettingsPath).Select(Path.GetFileName),
                Has.Exactly(2).Items.And.One.EqualTo("21479.settings.json"));
            Assert.That((string)JObject.Parse(File.ReadAllText(Path.Combine(h.SettingsPath, "21479.settings.json")))["$version"],
                Is.EqualTo("3.0.0.0"));

            var settings = h.Dispatch(new Message.LoadAllGameSettings(), s => s.GameSettings.ContainsKey(Game)).GameSettings[Game];
            Assert.That(settings.GameExecutablePaths, Is.EquivalentTo(new[] { @"C:\Games\arma3.exe" }));
            var extendedView = (FeatureSettings.ExtendedView)settings.FeatureSettings[FeatureId.ExtendedView];
            // Head roll stays enabled while its axis settings stay null, because this game has no
            // head roll axis.
            Assert.That(extendedView.IsHeadRollEnabled && extendedView.HeadRollSettings == null, "Arma 3 has no head roll axis");

            // Profiles load only when the game is selected, so the migrated profile is checked
            // through SelectGame rather than LoadAllGameSettings.
            var state = h.Dispatch(new Message.SelectGame(Game), s => s.GameSettingsProfiles.Count == 1);
            var profile = state.GameSettingsProfiles.Values.Single();
            Assert.That(settings.CurrentProfileId, Is.EqualTo(profile.Id));
            Assert.That(profile.Name, Is.EqualTo("Sniper"));
            Assert.That(profile.FeatureSettings[FeatureId.ExtendedView].IsEnabled, Is.False);
            // The raw ActivationKey 30 and modifier 29 of the old hotkey are expected to come back
            // as A and LeftControl.
            Assert.That(profile.Hotkey.Activator, Is.EqualTo(new HotkeyComponent.Keyboard(KeyboardKey.A)));
            Assert.That(profile.Hotkey.Modifiers, Is.EqualTo(new[] { new HotkeyComponent.Keyboard(KeyboardKey.LeftControl) }));
        }

        [Test]
        public void AFileAMigrationWroteInMemoryReadsBackAsAStream()
        {
            // Runs without the harness: a migration writes through this in-memory file system, and
            // reading must work through GetFile's stream as well as through the write API.
            var file = new InMemoryFileSystem().AccessFile(@"C:\Settings\5.settings.json");
            file.WriteAllTextAsync("{}", Encoding.UTF8).Wait();
            using var reader = new StreamReader(file.GetFile().CreateReadStream());
            Assert.That(reader.ReadToEnd(), Is.EqualTo("{}"));
        }

        [Test]
        public void LoadAllSettingsReadsEverySettingsFileAndNamesTheUnreadableOnes()
        {
            // A settings file for game 5 that isn't valid JSON sits beside the good one written
            // for Game.
            using var h = new NextHarness(root => Write(Path.Combine(root, "Settings", "5.settings.json"), "{ broken"));
            h.WriteSettings(Settings(Game, aimAtGaze: false));

            var completed = h.Expect<Message.OnLoadAllGameSettingsCompleted>(new Message.LoadAllGameSettings());
            // The broken file doesn't stop the load; its game id is reported in the completed
            // message and every readable file still reaches the state.
            Assert.That(completed.FailedToLoadSettingsGameIds, Is.EqualTo(new[] { new GameId(5) }));
            var state = h.WaitFor(s => s.GameSettings.ContainsKey(Game));
            Assert.That(AimAtGaze(state.GameSettings[Game]), Is.False);
            // The written settings round-trip into the exact ThirdPersonCamera value, since the
            // record is compared with EqualTo.
            Assert.That(state.GameSettings[Game].FeatureSettings[FeatureId.ThirdPersonCamera],
                Is.EqualTo(new FeatureSettings.ThirdPersonCamera(true, true, 75f, true, true)));
        }

        [Test]
        public void DefaultsSeedTheStateAndLegacyChangesKeepTheProfileLinks()
        {
            using var h = new NextHarness();
            var profileId = new GameSettingsProfileId(Guid.NewGuid());
            // The defaults link Game to one profile, both as its only profile id and as its
            // current profile.
            h.Dispatch(new Message.SetDefaultSettings(ImmutableArray.Create(Settings(Game, true, profileId))),
                s => s.GameSettings.ContainsKey(Game));

            // Legacy settings carry no profile links of their own; the update takes their feature
            // values (aim at gaze off) but keeps the existing ids.
            var state = h.Dispatch(new Message.UpdateSettingsFromLegacy(Settings(Game, aimAtGaze: false)),
                s => !AimAtGaze(s.GameSettings[Game]));
            var saved = state.GameSettings[Game];
            Assert.That(saved.ProfileIds, Is.EqualTo(new[] { profileId }));
            Assert.That(saved.CurrentProfileId, Is.EqualTo(profileId));

            // Dispatch without a predicate; SameAs proves the reducer kept the very same settings
            // object when the legacy values were equal.
            state = h.Dispatch(new Message.UpdateSettingsFromLegacy(Settings(Game, aimAtGaze: false)));
            Assert.That(state.GameSettings[Game], Is.SameAs(saved), "equal legacy settings change nothing");
        }

        [Test]
        public void AutosaveWritesEachGameOnceItsChangesHaveBeenQuietForASecond()
        {
            using var h = new NextHarness();
            // Default settings for two games; they count as loaded, not changed.
            h.Dispatch(new Message.SetDefaultSettings(ImmutableArray.Create(Settings(Game), Settings(OtherGame))),
                s => s.GameSettings.Count == 2);
            // Two seconds pass with no save command, so only later edits start the autosave timer.
            h.Advance(Seconds(2));
            Assert.That(h.CommandCount<Command.SaveGameSettingsAsync>(), Is.Zero, "loading is no change");

            // A worked timing: Game changes at 0 s and again at 0.5 s, OtherGame at 0.8 s, and the
            // clock stops at 1.6 s. Game has been quiet for 1.1 s and is saved once with its
            // latest value (isEnabled false); OtherGame has been quiet for only 0.8 s and isn't
            // saved yet.
            h.Dispatch(new Message.UpdateSettingsFromLegacy(Settings(Game, aimAtGaze: false)));
            h.Advance(Seconds(0.5));
            h.Dispatch(new Message.UpdateSettingsFromLegacy(Settings(Game, aimAtGaze: false) with { IsEnabled = false }));
            h.Advance(Seconds(0.3));
            h.Dispatch(new Message.UpdateSettingsFromLegacy(Settings(OtherGame, aimAtGaze: false)));
            h.Advance(Seconds(0.8));
            JObject saved = null;
            // The save runs after the clock step, so the file is polled until it parses
            // completely.
            Eventually(() => (saved = TryReadJson(Path.Combine(h.SettingsPath, "21479.settings.json"))) != null);
            Assert.That(h.CommandCount<Command.SaveGameSettingsAsync>(), Is.EqualTo(1));
            Assert.That((bool)saved["isEnabled"], Is.False);

            // At 1.9 s OtherGame has been quiet for 1.1 s, so its own file is written and the save
            // count reaches two.
            h.Advance(Seconds(0.3));
            Eventually(() => File.Exists(Path.Combine(h.SettingsPath, "21662.settings.json")));
            Assert.That(h.CommandCount<Command.SaveGameSettingsAsync>(), Is.EqualTo(2));
            // Waits for the pending saves to finish before the harness is disposed.
            h.WaitFor(s => s.CurrentlySavingSettings.Count == 0);
        }

        [Test]
        public void ActivatingAGameLoadsItsProfilesAndDeactivatingClearsOnlyTheActiveGame()
        {
            using var h = new NextHarness();
            // The profile has aim at gaze off while the game's defaults below have it on.
            var profileId = h.WriteProfile("Aim", aimAtGaze: false);
            h.Dispatch(new Message.SetDefaultSettings(ImmutableArray.Create(Settings(Game, true, profileId))),
                s => s.GameSettings.ContainsKey(Game));

            // Activation loads the game's profiles even though the game was never selected.
            var state = h.Dispatch(new Message.ActivateGame(Game), s => s.GameSettingsProfiles.ContainsKey(profileId));
            Assert.That(state.ActiveGameId, Is.EqualTo(Game));
            Assert.That(state.GameSettingsProfiles[profileId].Name, Is.EqualTo("Aim"));
            // Loading the profile finds the game's settings already different from it, so a toast
            // says so instead of applying the profile.
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.SettingsChangedFromProfile>(),
                "the settings already differ from the profile");

            // Deactivation clears only ActiveGameId; the profiles loaded for the game stay in the
            // state.
            state = h.Dispatch(new Message.DeactivateGame(), s => s.ActiveGameId == null);
            Assert.That(state.GameSettingsProfiles.ContainsKey(profileId));
        }

        [Test]
        public void ASecondProfileLoadOfTheSameGameReplacesTheLoadedProfiles()
        {
            using var h = new NextHarness();
            var id = h.WriteProfile("Aim", aimAtGaze: false);
            h.SelectGame(id);

            // Another load of the game's profiles finishes later and reads the same file again.
            var reloaded = new GameSettingsProfile(id, Game, "Aim", null, Settings(Game, aimAtGaze: false).FeatureSettings);
            // A later load result for the same game replaces the stored profile object with the
            // new one, and the game keeps a single profile id rather than adding it twice.
            var state = h.Dispatch(new Message.OnLoadAllProfilesCompleted(Game, ImmutableArray.Create(reloaded), 0));
            Assert.That(state.GameSettingsProfiles[id], Is.SameAs(reloaded));
            Assert.That(state.GameSettings[Game].ProfileIds, Is.EqualTo(new[] { id }));
        }

        [Test]
        public void SelectingAGameAndGoingBack()
        {
            using var h = new NextHarness();
            var state = h.SelectGame();
            Assert.That(state.SelectedGameId, Is.EqualTo(Game));
            // With no profile ids on the game, selecting it dispatches no LoadProfilesAsync
            // command.
            Assert.That(h.CommandCount<Command.LoadProfilesAsync>(), Is.Zero, "a game without profiles loads none");
            state = h.Dispatch(new Message.GoBackFromGame(), s => s.SelectedGameId == null);
            Assert.That(state.GameSettings.ContainsKey(Game));
        }

        [Test]
        public void ProfilesAreCreatedAndUpdatedThroughTheSettingsDialog()
        {
            using var h = new NextHarness();
            h.SelectGame();
            var id = new GameSettingsProfileId(Guid.NewGuid());
            // Profile files are named by game id and profile GUID.
            var file = Path.Combine(h.SettingsPath, $"21479.{id.Value}.profile.json");
            // The caller chooses the new profile's id, so the test knows its file name before
            // saving.
            h.Dispatch(new Message.CreateNewProfile(id), s => s.ProfileSettingsDialogState != null);
            h.Dispatch(new Message.SetNameInProfileSettingsDialog("Aim"));
            // Saving closes the dialog, stores the profile, makes it current, writes its file and
            // shows a ProfileCreated toast.
            var state = h.Dispatch(new Message.SaveInProfileSettingsDialog(), s => s.GameSettingsProfiles.ContainsKey(id));
            Assert.That(state.ProfileSettingsDialogState, Is.Null);
            Assert.That(state.GameSettings[Game].CurrentProfileId, Is.EqualTo(id));
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.ProfileCreated>());
            Assert.That(File.Exists(file));

            // Editing opens the dialog on the current profile, prefilled with its name.
            h.Dispatch(new Message.EditCurrentProfile(), s => s.ProfileSettingsDialogState?.Name == "Aim");
            h.Dispatch(new Message.SetNameInProfileSettingsDialog("Sniper"));
            state = h.Dispatch(new Message.SaveInProfileSettingsDialog(), s => s.GameSettingsProfiles[id].Name == "Sniper");
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.ProfileUpdated>());
            // The rename is written back into the same file, which keeps its id-based name.
            Assert.That((string)JObject.Parse(File.ReadAllText(file))["name"], Is.EqualTo("Sniper"));
        }

        [Test]
        public void DeletingAProfileWaitsForTheConfirmationToast()
        {
            using var h = new NextHarness();
            var id = h.WriteProfile("Aim", aimAtGaze: true);
            h.SelectGame(id);
            h.Dispatch(new Message.EditCurrentProfile(), s => s.ProfileSettingsDialogState != null);
            // Delete in the dialog closes it and only shows a confirmation toast that carries the
            // profile's name and id.
            var state = h.Dispatch(new Message.DeleteInProfileSettingsDialog(), s => s.ProfileSettingsDialogState == null);
            var toast = ShownToast(state, Game);
            Assert.That(toast.Info, Is.EqualTo(new ToastInfo.DeleteProfileConfirmation("Aim", id)));
            Assert.That(state.GameSettingsProfiles.ContainsKey(id), "not deleted before confirming");

            // Deletion happens once the toast's own id comes back with the confirmation; it then
            // removes the profile, its link from the game, the current profile and its file.
            state = h.Dispatch(new Message.DeleteProfileInDeleteProfileConfirmationToast(id, toast.Id),
                s => !s.GameSettingsProfiles.ContainsKey(id));
            Assert.That(state.GameSettings[Game].ProfileIds, Is.Empty);
            Assert.That(state.GameSettings[Game].CurrentProfileId, Is.Null);
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.ProfileDeleted>());
            Assert.That(Directory.GetFiles(h.SettingsPath, "*.profile.json"), Is.Empty);
        }

        [Test]
        public void ImportTakesOnlyTheCommonFeaturesUnderAUniqueNameAndAppliesTheProfile()
        {
            using var h = new NextHarness();
            h.SelectGame(h.WriteProfile("Aim", aimAtGaze: true));
            var file = Path.Combine(h.Root, "Aim.json");
            // An export from an older version: AimAtGaze is a feature this game has, ZoomAtGaze
            // isn't carried into the profile.
            Write(file, @"{ ""Version"": ""2.8.1.0"", ""GameId"": 21479, ""Features"": [
                { ""Id"": ""AimAtGaze"", ""Enabled"": false }, { ""Id"": ""ZoomAtGaze"", ""Enabled"": true } ] }");
            var newId = new GameSettingsProfileId(Guid.NewGuid());

            // The name "Aim" is already taken by the selected game's profile, so the import is
            // stored as "Aim_1".
            var state = h.Dispatch(new Message.ImportProfile(file, newId), s => s.GameSettingsProfiles.ContainsKey(newId));
            var imported = state.GameSettingsProfiles[newId];
            Assert.That(imported.Name, Is.EqualTo("Aim_1"));
            // The profile ends up with UnityAimAtGaze from the file and ThirdPersonCamera, and
            // with no zoom feature; a feature left out makes the toast a partial import.
            Assert.That(imported.FeatureSettings.Keys, Is.EquivalentTo(new[] { FeatureId.UnityAimAtGaze, FeatureId.ThirdPersonCamera }));
            Assert.That(imported.FeatureSettings[FeatureId.UnityAimAtGaze].IsEnabled, Is.False);
            Assert.That(state.GameSettings[Game].CurrentProfileId, Is.EqualTo(newId));
            // The imported profile becomes current and its aim at gaze off is applied to the
            // game's settings.
            Assert.That(AimAtGaze(state.GameSettings[Game]), Is.False);
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.ProfilePartiallyImported>());
            Assert.That(File.Exists(Path.Combine(h.SettingsPath, $"21479.{newId.Value}.profile.json")));
        }

        [Test]
        public void ExportWritesTheProfilesGameAndFeatures()
        {
            using var h = new NextHarness();
            h.SelectGame(h.WriteProfile("Aim", aimAtGaze: true));
            var target = Path.Combine(h.Root, "exported.json");
            h.Dispatch(new Message.EditCurrentProfile(), s => s.ProfileSettingsDialogState != null);
            // The export is awaited through its toast, since the file is written by a command and
            // the dialog closes when it is done.
            var state = h.Dispatch(new Message.ExportProfileInProfileSettingsDialog(target),
                s => ShownToast(s, Game)?.Info is ToastInfo.ProfileExported);
            Assert.That(state.ProfileSettingsDialogState, Is.Null);

            var json = JObject.Parse(File.ReadAllText(target));
            // The file holds the profile's game id, the current format version and the feature
            // settings keyed by feature id.
            Assert.That((int)json["gameId"], Is.EqualTo(21479));
            Assert.That((string)json["$version"], Is.EqualTo("3.0.0.0"));
            Assert.That((bool)json["featureSettings"]["UnityAimAtGaze"]["isEnabled"], Is.True);
        }

        [Test]
        public void ApplyingAProfileTakesItsFeatureSettings()
        {
            using var h = new NextHarness();
            var a = h.WriteProfile("A", aimAtGaze: true);
            var b = h.WriteProfile("B", aimAtGaze: false);
            h.SelectGame(a, b);
            var state = h.Dispatch(new Message.SetCurrentProfile(b), s => s.GameSettings[Game].CurrentProfileId == b);
            Assert.That(AimAtGaze(state.GameSettings[Game]), Is.False);
            // Applying a profile by choice copies its features and shows no toast.
            Assert.That(ShownToast(state, Game), Is.Null);
        }

        [Test]
        public void ProfileHotkeysSwitchTheActiveGamesProfileAndPauseWhileAHotkeyIsBeingBound()
        {
            using var h = new NextHarness();
            var f1 = HotkeySettings.CreateWithKeyboardActivator(KeyboardKey.F1);
            var a = h.WriteProfile("A", aimAtGaze: true);
            // Only profile B has a hotkey (F1), so exactly one binding exists once the game is
            // active.
            var b = h.WriteProfile("B", aimAtGaze: false, f1);
            h.Dispatch(new Message.SetDefaultSettings(ImmutableArray.Create(Settings(Game, true, a, b))),
                s => s.GameSettings.ContainsKey(Game));
            h.Dispatch(new Message.ActivateGame(Game), s => s.HotkeyBindings.Count == 1);
            Eventually(() => h.Hotkeys.Live.Count == 1);
            var hotkey = h.Hotkeys.Live.Single();
            Assert.That(hotkey.Settings.Activator, Is.EqualTo(new HotkeyComponent.Keyboard(KeyboardKey.F1)));

            // Pressing the live hotkey switches the active game to profile B and applies its aim
            // at gaze off.
            hotkey.Press();
            var state = h.WaitFor(s => s.GameSettings[Game].CurrentProfileId == b);
            Assert.That(AimAtGaze(state.GameSettings[Game]), Is.False);

            h.Dispatch(new Message.SelectGame(Game));
            h.Dispatch(new Message.EditCurrentProfile(), s => s.ProfileSettingsDialogState != null);
            // While the dialog waits for a new hotkey, every live hotkey is unregistered so a
            // press can't switch profiles mid-binding.
            h.Dispatch(new Message.AssignHotkeyInProfileSettingsDialog(), s => s.ProfileSettingsDialogState.IsBindingHotkey);
            Eventually(() => h.Hotkeys.Live.Count == 0);
        }

        [Test]
        public void ToastsStackPerGameAndTimedOnesDismissThemselves()
        {
            using var h = new NextHarness();
            h.SelectGame(h.WriteProfile("Aim", aimAtGaze: true));
            h.Dispatch(new Message.EditCurrentProfile(), s => s.ProfileSettingsDialogState != null);
            // Leaves a delete confirmation toast that no timer dismisses; it is the one left at
            // the end.
            h.Dispatch(new Message.DeleteInProfileSettingsDialog(), s => s.ProfileSettingsDialogState == null);
            // Importing a file that doesn't exist shows an import-failed toast, kept to dismiss it
            // by id below.
            var failed = ShownToast(h.Dispatch(new Message.ImportProfile(Path.Combine(h.Root, "missing.json"),
                    new GameSettingsProfileId(Guid.NewGuid())), s => ShownToast(s, Game).Info is ToastInfo.ProfileImportFailed), Game);
            h.Dispatch(new Message.EditCurrentProfile(), s => s.ProfileSettingsDialogState != null);
            h.Dispatch(new Message.ExportProfileInProfileSettingsDialog(Path.Combine(h.Root, "exported.json")),
                s => ShownToast(s, Game).Info is ToastInfo.ProfileExported);
            // Waits until the one timed toast has scheduled its delayed dispatch; advancing the
            // clock before that would fire nothing.
            Eventually(() => h.CommandCount<Command.DelayedDispatch>() == 1);

            // Dismissing the failed import by hand leaves the export toast as the shown one, the
            // newest of those left.
            var state = h.Dispatch(new Message.DismissToast(failed.Id), s => !s.ToastState.Toasts.ContainsKey(failed.Id));
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.ProfileExported>(), "the newest stays on top");

            // Three seconds on the clock dismiss the timed export toast, leaving only the
            // confirmation; OtherGame never had a toast.
            h.Advance(Seconds(3));
            state = h.WaitFor(s => s.ToastState.Toasts.Count == 1);
            Assert.That(ShownToast(state, Game).Info, Is.TypeOf<ToastInfo.DeleteProfileConfirmation>());
            Assert.That(ShownToast(state, OtherGame), Is.Null);
        }

        [Test]
        public void TrackerStatusKeepsAndSavesTheLastKnownCapability()
        {
            // Assigned inside the seeding callback, so it holds the cache path once the harness is
            // built.
            var file = "";
            using var h = new NextHarness(root => Write(file = Path.Combine(root, "cache", "lastKnownTrackerCapability.json"),
                @"{ ""isGazeSupported"": true, ""isHeadPoseSupported"": true, ""isTrackerD2C"": false, ""$version"": ""3.0.0.0"" }"));
            // With no tracker connected, the cached gaze and head pose support give an EyeTracker
            // capability at start-up.
            var state = h.WaitFor(s => s.TrackerStatus.Capability == TrackerCapability.EyeTracker);
            Assert.That(state.TrackerStatus.IsAnyTrackerConnected, Is.False);

            // A connected tracker's capability is written back to the cache; the poll waits until
            // the saved gaze flag matches the new tracker's, not the seeded one.
            h.Dispatch(new Message.OnTrackerStatusChanged(TrackerStatus.TrackerConnected(TrackerCapability.Horizon, true, true)),
                s => s.TrackerStatus.IsAnyTrackerConnected);
            JObject saved = null;
            Eventually(() => (saved = TryReadJson(file)) != null && !(bool)saved["isGazeSupported"]);
            Assert.That((bool)saved["isHeadPoseSupported"], Is.True);

            state = h.Dispatch(new Message.OnTrackerStatusChanged(TrackerStatus.NoTrackerConnected),
                s => !s.TrackerStatus.IsAnyTrackerConnected);
            Assert.That(state.TrackerStatus.Capability, Is.EqualTo(TrackerCapability.Horizon));
        }

        [Test]
        public void UsageStatisticsRecordGameStartsSettledSettingsChangesAndProfileActions()
        {
            using var h = new NextHarness();
            // The game infos load first so the start event can carry the game's title.
            h.Expect<Message.OnGameInfosLoaded>(new Message.LoadGameInfos());
            h.Dispatch(new Message.SetDefaultSettings(ImmutableArray.Create(Settings(Game))), s => s.GameSettings.ContainsKey(Game));
            h.Dispatch(new Message.ActivateGame(Game), s => s.ActiveGameId == Game);
            // Activation records one start event whose argument is JSON with the title and every
            // feature setting flattened as "Feature.property" keys.
            var start = JObject.Parse((string)h.Statistics.Find("game.settings.start").Single().Arguments[0]);
            Assert.That((string)start["title"], Is.EqualTo("Arma 3"));
            Assert.That((bool)start["UnityAimAtGaze.isEnabled"], Is.True);
            Assert.That((bool)start["ThirdPersonCamera.isOrbital"], Is.True);

            h.Dispatch(new Message.UpdateSettingsFromLegacy(Settings(Game, aimAtGaze: false)));
            // The change is saved after a second of quiet, but the changed event is expected only
            // after a further five seconds, so the recorded values are the settled ones.
            h.Advance(Seconds(1.1));
            Eventually(() => h.CommandCount<Command.SaveGameSettingsAsync>() == 1);
            h.Advance(Seconds(5));
            Eventually(() => h.Statistics.Find("game.settings.changed").Length == 1);
            var changed = JObject.Parse((string)h.Statistics.Find("game.settings.changed")[0].Arguments[0]);
            Assert.That((bool)changed["UnityAimAtGaze.isEnabled"], Is.False);

            h.Dispatch(new Message.SelectGame(Game));
            h.Dispatch(new Message.CreateNewProfile(new GameSettingsProfileId(Guid.NewGuid())), s => s.ProfileSettingsDialogState != null);
            // Opening the create dialog records the press with the game's title and the two
            // numbers asserted here.
            Assert.That(h.Statistics.Find("profile.create.pressed").Single().Arguments, Is.EqualTo(new object[] { "Arma 3", 0, -1 }));
        }

        /// <summary>Null while the app is still writing the file.</summary>
        private static JObject TryReadJson(string path)
        {
            // Catches only read and parse failures, so the pollers above retry while the app's
            // write is still under way.
            try
            {
                return JObject.Parse(File.ReadAllText(path));
            }
            catch (Exception e) when (e is IOException or Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        internal static void Write(string path, string text)
        {
            // Seeded files live in folders the harness doesn't create (Settings, cache), so the
            // folder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
    }
}
