/*
 * Handlers for the toast shown when a game's settings drift from its current profile: saving
 * copies the game's feature settings into that profile, discarding reapplies the profile to the
 * game, and both then dismiss the toast.
 */
using System;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Profiles;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Toasts {
    public static class SettingsChangedFromProfileToastActions {
        public static ActionContext<State, Command> SaveToProfileInSettingsChangedFromProfileToast(
            this ActionContext<State, Command> context, GameId gameId, ToastId toastId) {
            var state = context.State;
            // Throws if the game, its current profile id or the profile itself is missing.
            if (state.GameSettings.TryGetValue(gameId, out var gameSettings) &&
                gameSettings.CurrentProfileId.HasValue &&
                state.GameSettingsProfiles.TryGetValue(gameSettings.CurrentProfileId.Value, out var profile)) {
                var newProfile = profile with {FeatureSettings = gameSettings.FeatureSettings};
                return context.UpdateProfile(newProfile, null).DismissToast(toastId);
            }
            else {
                throw new InvalidOperationException();
            }
        }

        public static ActionContext<State, Command> DiscardInSettingsChangedFromProfileToast(
            this ActionContext<State, Command> context, GameId gameId, ToastId toastId) {
            var state = context.State;
            if (state.GameSettings.TryGetValue(gameId, out var gameSettings) &&
                gameSettings.CurrentProfileId.HasValue) {
                // Only the profile id is checked here, and whether the profile exists is left to
                // ApplyProfile.
                return context.ApplyProfile(gameId, gameSettings.CurrentProfileId.Value).DismissToast(toastId);
            }
            else {
                throw new InvalidOperationException();
            }
        }
    }
}
