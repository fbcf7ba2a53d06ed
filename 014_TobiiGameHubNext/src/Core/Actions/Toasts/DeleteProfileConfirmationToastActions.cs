/*
 * Handlers for the delete-profile confirmation toast: confirming deletes the profile and then
 * dismisses the toast, while cancelling only dismisses it.
 */
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Profiles;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Toasts {
    public static class DeleteProfileConfirmationToastActions {
        public static ActionContext<State, Command> DeleteProfileInDeleteProfileConfirmationToast(
            this ActionContext<State, Command> context, GameSettingsProfileId profileId, ToastId toastId) {
            // An unknown toast id makes DismissToast return the context unchanged, so the deletion
            // still stands.
            return context.DeleteProfile(profileId).DismissToast(toastId);
        }

        public static ActionContext<State, Command> CancelInDeleteProfileConfirmationToast(
            this ActionContext<State, Command> context, ToastId toastId) {
            return context.DismissToast(toastId);
        }
    }
}
