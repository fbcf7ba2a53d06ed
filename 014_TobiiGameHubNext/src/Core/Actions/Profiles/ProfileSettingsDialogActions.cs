/*
 * Reducers for the profile settings dialog, whose state is held in
 * State.ProfileSettingsDialogState and is null while no dialog is open. OpenProfileSettingsDialog
 * sets that state, and field edits go through UpdateProfileSettingsDialogState. Export, delete,
 * save and cancel each end with CloseProfileSettingsDialog, which resets it to null. Every step
 * except opening throws InvalidOperationException when no dialog is open. Export, delete and save
 * first check the dialog's CanExport, CanDelete or CanSave flag.
 */
using System;
using System.Linq;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Core.Actions.Toasts;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
    public static class ProfileSettingsDialogActions
    {
        public static ActionContext<State, Command> ExportProfileInProfileSettingsDialog(
            this ActionContext<State, Command> context, string filePath)
        {
            if (!(context.State.ProfileSettingsDialogState is { } dialogState && dialogState.CanExport))
            {
                throw new InvalidOperationException();
            }

            // The export uses the id taken from the dialog state above, and the dialog is closed
            // afterwards in the same chain.
            return context
                   .ExportProfile(dialogState.Id, filePath)
                   .CloseProfileSettingsDialog();
        }

        public static ActionContext<State, Command> SetNameInProfileSettingsDialog(
            this ActionContext<State, Command> context, string name)
        {
            return context.UpdateProfileSettingsDialogState(s => s with { Name = name });
        }

        public static ActionContext<State, Command> AssignHotkeyInProfileSettingsDialog(
            this ActionContext<State, Command> context)
        {
            // This only marks the dialog as waiting for a hotkey. SetHotkeyInProfileSettingsDialog
            // later stores the hotkey and clears the flag in a single update.
            return context.UpdateProfileSettingsDialogState(s => s with { IsBindingHotkey = true });
        }

        public static ActionContext<State, Command> SetHotkeyInProfileSettingsDialog(
            this ActionContext<State, Command> context, HotkeySettings hotkey)
        {
            return context.UpdateProfileSettingsDialogState(s => s with
                                                                 {
                                                                     Hotkey = hotkey,
                                                                     IsBindingHotkey = false
                                                                 });
        }

        public static ActionContext<State, Command> DeleteInProfileSettingsDialog(
            this ActionContext<State, Command> context)
        {
            var state = context.State;

            if (!(state.ProfileSettingsDialogState is { } dialogState && dialogState.CanDelete))
            {
                throw new InvalidOperationException();
            }

            var gameId = dialogState.GameId;
            var id = dialogState.Id;

            // The profile must already be stored, because the confirmation carries its stored name
            // rather than the name currently typed in the dialog.
            if (!state.GameSettingsProfiles.TryGetValue(id, out var originalProfile))
            {
                throw new InvalidOperationException();
            }

            // Nothing is removed here. A confirmation toast gets the profile's name and id, and
            // the dialog closes at once.
            return context
                   .PushToast(gameId, new ToastInfo.DeleteProfileConfirmation(originalProfile.Name, id))
                   .CloseProfileSettingsDialog();
        }

        public static ActionContext<State, Command> SaveInProfileSettingsDialog(
            this ActionContext<State, Command> context)
        {
            var state = context.State;

            if (!(state.ProfileSettingsDialogState is { } dialogState && dialogState.CanSave))
            {
                throw new InvalidOperationException();
            }

            if (!state.GameSettings.TryGetValue(dialogState.GameId, out var originalSettings))
            {
                throw new InvalidOperationException();
            }

            // The typed name is passed through MakeUniqueName against the names of the game's
            // other profiles. Feature settings come from the stored profile when this id already
            // exists. Otherwise they come from the game's current settings, so a new profile
            // starts as a copy of what the game uses now.
            var newProfile = new GameSettingsProfile(
                dialogState.Id,
                dialogState.GameId,
                GameSettingsProfile.MakeUniqueName(
                    dialogState.Name,
                    dialogState.AllOtherGameProfiles.Select(p => p.Name).ToList()),
                dialogState.Hotkey,
                state.GameSettingsProfiles.TryGetValue(dialogState.Id, out var originalProfile)
                    ? originalProfile.FeatureSettings
                    : originalSettings.FeatureSettings);

            // Both branches pass the id of another profile with the same hotkey combination as the
            // profile to unbind the hotkey from, or null when there is none. Only the call differs
            // between editing and creating.
            if (dialogState.IsEditing)
            {
                return context
                       .UpdateProfile(
                           newProfile,
                           dialogState.FindOtherProfileWithSameHotkeyCombination()?.Id)
                       .CloseProfileSettingsDialog();
            }
            else
            {
                return context
                       .CreateProfile(
                           newProfile,
                           dialogState.FindOtherProfileWithSameHotkeyCombination()?.Id)
                       .CloseProfileSettingsDialog();
            }
        }

        public static ActionContext<State, Command> CancelInProfileSettingsDialog(
            this ActionContext<State, Command> context)
        {
            return context.CloseProfileSettingsDialog();
        }

        internal static ActionContext<State, Command> OpenProfileSettingsDialog(
            this ActionContext<State, Command> context, ProfileSettingsDialogState dialogState)
        {
            var state = context.State;

            // Only one dialog may be open at a time. Opening while one is already open throws
            // instead of replacing it.
            if (state.ProfileSettingsDialogState != null)
            {
                throw new InvalidOperationException();
            }

            state = state with { ProfileSettingsDialogState = dialogState };

            return context.WithState(state);
        }

        private static ActionContext<State, Command> UpdateProfileSettingsDialogState(
            this ActionContext<State, Command> context,
            Func<ProfileSettingsDialogState, ProfileSettingsDialogState> update)
        {
            var state = context.State;

            if (state.ProfileSettingsDialogState == null)
            {
                throw new InvalidOperationException();
            }

            var updatedProfileSettingsDialogState = update(state.ProfileSettingsDialogState);
            // Records compare by value, so an update that changes nothing returns the same context
            // without a new state. For example, setting the name to its current value changes
            // nothing.
            if (updatedProfileSettingsDialogState != state.ProfileSettingsDialogState)
            {
                state = state with { ProfileSettingsDialogState = updatedProfileSettingsDialogState };

                return context.WithState(state);
            }

            return context;
        }

        private static ActionContext<State, Command> CloseProfileSettingsDialog(
            this ActionContext<State, Command> context)
        {
            var state = context.State;

            if (state.ProfileSettingsDialogState == null)
            {
                throw new InvalidOperationException();
            }

            state = state with { ProfileSettingsDialogState = null };

            return context.WithState(state);
        }
    }
}
