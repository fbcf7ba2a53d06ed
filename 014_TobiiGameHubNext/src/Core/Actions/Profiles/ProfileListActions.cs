/*
 * Entry-point reducers for the profile list of the selected game. Each public method reads
 * SelectedGameId from state and throws InvalidOperationException when no game is selected. It then
 * hands off to import loading, profile application or the profile settings dialog. ApplyProfile is
 * also called internally with an explicit game id and switches that game's settings to a stored
 * profile.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Toasts;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
    public static class ProfileListActions
    {
        public static ActionContext<State, Command> ImportProfile(
            this ActionContext<State, Command> context,
            string filePath, GameSettingsProfileId newId)
        {
            var gameId = context.State.SelectedGameId ?? throw new InvalidOperationException();

            return context.LoadProfileForImport(gameId, filePath, newId);
        }

        public static ActionContext<State, Command> SetCurrentProfile(
            this ActionContext<State, Command> context, GameSettingsProfileId profileId)
        {
            var gameId = context.State.SelectedGameId ?? throw new InvalidOperationException();

            return context.ApplyProfile(gameId, profileId);
        }

        public static ActionContext<State, Command> CreateNewProfile(
            this ActionContext<State, Command> context, GameSettingsProfileId newId)
        {
            var state = context.State;

            // Creating a profile needs a selected game and an entry for that game in GameSettings.
            // Without both, the call throws before any dialog opens.
            if (!(state.SelectedGameId is { } gameId)
                || !state.GameSettings.ContainsKey(gameId))
            {
                throw new InvalidOperationException();
            }

            // All stored profiles of this game go to the new-profile dialog. Unlike
            // EditCurrentProfile, no profile is excluded here.
            var profiles = state.GameSettingsProfiles.Values
                                .Where(p => p.GameId == gameId)
                                .ToImmutableArray();

            return context.OpenProfileSettingsDialog(
                ProfileSettingsDialogState.CreateNew(gameId, newId, profiles));
        }

        public static ActionContext<State, Command> EditCurrentProfile(
            this ActionContext<State, Command> context)
        {
            var state = context.State;

            if (!(state.SelectedGameId is { } gameId)
                || !(state.SelectCurrentProfile(gameId) is { } profile))
            {
                throw new InvalidOperationException();
            }

            // The edited profile is left out, so the dialog sees only the game's other profiles.
            var profiles = state.GameSettingsProfiles.Values
                                .Where(p => p.Id != profile.Id && p.GameId == gameId)
                                .ToImmutableArray();

            return context.OpenProfileSettingsDialog(
                ProfileSettingsDialogState.Edit(profile, profiles));
        }

        internal static ActionContext<State, Command> ApplyProfile(
            this ActionContext<State, Command> context, GameId gameId, GameSettingsProfileId profileId)
        {
            var state = context.State;

            // Both the profile and the game's settings entry must already exist in state. A
            // missing one is treated as a caller error.
            if (!state.GameSettingsProfiles.TryGetValue(profileId, out var profile)
                || !state.GameSettings.TryGetValue(gameId, out var settings))
            {
                throw new InvalidOperationException();
            }

            // Only a real switch dismisses the game's profile toasts before the settings update.
            // Reapplying the current profile still runs ApplyProfile on the settings but keeps
            // those toasts.
            if (settings.CurrentProfileId != profileId)
            {
                return context.DismissToastsForGame(
                    gameId, info => info is ToastInfo.ProfileToastInfo)
                              .UpdateGameSettings(gameId, s => s.ApplyProfile(profile));
            }
            else
            {
                return context.UpdateGameSettings(gameId, s => s.ApplyProfile(profile));
            }
        }
    }
}
