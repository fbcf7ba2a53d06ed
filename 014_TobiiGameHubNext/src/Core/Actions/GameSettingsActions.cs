/*
 * Game settings reducers: they start migrations and loads as commands, merge loaded settings into
 * state, and track saves in flight so one game is not saved twice at once. A save adds the game id
 * to CurrentlySavingSettings and issues the command, and the success or failure callback removes
 * it again. UpdateGameSettings is the shared edit path: it applies an update function to a game's
 * settings and raises a toast when the result no longer matches the game's current profile.
 */
using System;
using System.Collections.Immutable;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Profiles;
using Tobii.GameHub.Next.Core.Actions.Toasts;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions {
    public static class GameSettingsActions {
        public static ActionContext<State, Command> RunMigrations(this ActionContext<State, Command> context) {
            return context.WithCommand(new Command.RunMigrationsAsync());
        }
        
        public static ActionContext<State, Command> OnRunMigrationsCompleted(this ActionContext<State, Command> context) {
            // Completion changes neither state nor commands.
            return context;
        }

        public static ActionContext<State, Command> LoadAllGameSettings(this ActionContext<State, Command> context) {
            return context.WithCommand(new Command.LoadAllGameSettingsAsync());
        }

        public static ActionContext<State, Command>
            OnLoadAllGameSettingsCompleted(this ActionContext<State, Command> context,
                IImmutableList<GameSettings> gameSettings, IImmutableList<GameId> failedToLoadSettingsGameIds) {
            var state = context.State;
            var newState = state with {
                GameSettings = state.GameSettings.SetItems(gameSettings.ToImmutableDictionary(
                    settings => settings.Id, settings => settings))
            };
            return context.WithState(newState);
        }

        public static ActionContext<State, Command>
            SaveGameSettings(this ActionContext<State, Command> context, GameId gameId) {
            var state = context.State;
            // Skips games without settings and games already being saved, so a second save request
            // while one is in flight is dropped, not queued.
            if (state.GameSettings.TryGetValue(gameId, out var settings) &&
                !state.CurrentlySavingSettings.Contains(gameId)) {
                // Marking the id here is what makes the check above reject the next request until
                // a callback clears it.
                var newState = state with {CurrentlySavingSettings = state.CurrentlySavingSettings.Add(gameId)};
                return context.WithState(newState).WithCommand(new Command.SaveGameSettingsAsync(settings));
            }
            else {
                return context;
            }
        }

        public static ActionContext<State, Command>
            OnSaveGameSettingsSucceeded(this ActionContext<State, Command> context, GameId gameId) {
            var state = context.State;
            var newState = state with {CurrentlySavingSettings = state.CurrentlySavingSettings.Remove(gameId)};
            return context.WithState(newState);
        }

        public static ActionContext<State, Command>
            OnSaveGameSettingsFailed(this ActionContext<State, Command> context, GameId gameId) {
            var state = context.State;
            // Failure clears the mark too, so a later save can be retried.
            var newState = state with {CurrentlySavingSettings = state.CurrentlySavingSettings.Remove(gameId)};
            return context.WithState(newState);
        }

        internal static ActionContext<State, Command> UpdateGameSettings(this ActionContext<State, Command> context,
            GameId id, Func<GameSettings, GameSettings> update, bool isProfileLoad = false) {
            var state = context.State;
            // Callers may only update games whose settings are loaded, and an unknown id throws.
            if (!state.GameSettings.TryGetValue(id, out var gameSettings))
                throw new InvalidOperationException();

            var newGameSettings = update(gameSettings);

            // An update that returns settings equal to the old ones counts as no change and leaves
            // state as is.
            if (newGameSettings != gameSettings) {
                var newState = state with
                    {GameSettings = state.GameSettings.SetItem(id, newGameSettings)};

                var currentProfileId = newGameSettings.CurrentProfileId;
                // Example: the game uses profile P and the edit makes its feature settings differ
                // from P's, so the settings-changed toast is pushed, while an edit that matches P
                // again pushes nothing.
                if (currentProfileId.HasValue &&
                    newState.GameSettingsProfiles.TryGetValue(currentProfileId.Value, out var profile) &&
                    !newGameSettings.AreFeatureSettingsEqual(profile.FeatureSettings)) {
                    return context.WithState(newState)
                        .PushToast(gameSettings.Id, new ToastInfo.SettingsChangedFromProfile());
                }
                else {
                    return context.WithState(newState);
                }
            }
            else {
                var currentProfileId = gameSettings.CurrentProfileId;
                // With no change, a toast is raised only during a profile load, when the stored
                // settings already differ from the profile.
                if (isProfileLoad && currentProfileId.HasValue &&
                    state.GameSettingsProfiles.TryGetValue(currentProfileId.Value, out var profile) &&
                    !gameSettings.AreFeatureSettingsEqual(profile.FeatureSettings)) {
                    return context.PushToast(gameSettings.Id, new ToastInfo.SettingsChangedFromProfile());
                }
                else {
                    return context;
                }
            }
        }
    }
}
