/*
 * Saves an edited profile in two phases. UpdateProfile only queues Command.UpdateProfileAsync, and
 * State changes only when the result comes back through OnUpdateProfileSucceeded or
 * OnUpdateProfileFailed. On success the stored profile is replaced, an optional other profile
 * loses its hotkey, profile hotkeys are refreshed and a toast reports the outcome. On failure a
 * toast with the exception message is the only change.
 */
using System;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Toasts;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
    public static class ProfileUpdateActions
    {
        internal static ActionContext<State, Command> UpdateProfile(
            this ActionContext<State, Command> context, GameSettingsProfile profile,
            GameSettingsProfileId? profileIdToUnbindHotkeyFrom)
        {
            return context.WithCommand(
                new Command.UpdateProfileAsync(profile, profileIdToUnbindHotkeyFrom));
        }

        public static ActionContext<State, Command> OnUpdateProfileSucceeded(
            this ActionContext<State, Command> context, GameSettingsProfile profile,
            GameSettingsProfileId? profileIdToUnbindHotkeyFrom)
        {
            var state = context.State;

            // The other profile is looked up in the current state. If the id is given but no
            // longer stored, it is treated like no id: no hotkey is cleared and the plain toast is
            // used.
            var originalOtherProfile = profileIdToUnbindHotkeyFrom is { } profileId
                                       && state.GameSettingsProfiles.TryGetValue(
                                           profileId, out var p)
                                           ? p
                                           : null;

            // Both profiles are written in one state update, with the other profile's Hotkey set
            // to null. This happens before UpdateProfileHotkeys runs on the new profile map.
            state = state with
                    {
                        GameSettingsProfiles = originalOtherProfile != null
                                                   ? state.GameSettingsProfiles.SetItem(
                                                           profile.Id, profile)
                                                               .SetItem(
                                                                   originalOtherProfile.Id,
                                                                   originalOtherProfile with
                                                                   {
                                                                       Hotkey = null
                                                                   })
                                                   : state.GameSettingsProfiles.SetItem(
                                                       profile.Id, profile)
                    };

            // The plain "updated" toast gets a 3-second duration. The hotkey-unassigned toast,
            // which names the profile that lost its hotkey, is pushed with no duration.
            return context.WithState(state)
                          .UpdateProfileHotkeys(profile.GameId)
                          .PushToast(profile.GameId,
                                     originalOtherProfile == null
                                         ? new ToastInfo.ProfileUpdated()
                                         : new ToastInfo.ProfileUpdatedWithHotkeyUnassigned(
                                             originalOtherProfile.Name), originalOtherProfile == null ? TimeSpan.FromSeconds(3.0) : default(TimeSpan?));
        }

        public static ActionContext<State, Command> OnUpdateProfileFailed(
            this ActionContext<State, Command> context, GameSettingsProfile profile,
            Exception exception)
        {
            // State is left as it was, so the stored profile keeps its previous values.
            return context.PushToast(profile.GameId,
                                     new ToastInfo.ProfileUpdateFailed(exception.Message));
        }
    }
}
