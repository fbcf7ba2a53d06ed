/*
 * Deleting a profile takes two steps: DeleteProfile only issues a Command.DeleteProfile for the
 * profile's game, and the outcome handlers act once that command reports back. On success the
 * profile leaves GameSettingsProfiles, then game settings and hotkey bindings are rebuilt from the
 * new state and a three-second toast is pushed. On failure only an error toast is pushed. Each
 * method throws InvalidOperationException if the profile id is not in state.
 */
using System;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Toasts;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
  // Notes: ADR 18 (11)
  public static class ProfileDeleteActions
  {
    public static ActionContext<State, Command> DeleteProfile(this ActionContext<State, Command> context, GameSettingsProfileId profileId)
    {
      if (!context.State.GameSettingsProfiles.TryGetValue(profileId, out var profile))
      {
        throw new InvalidOperationException();
      }

      return context.WithCommand(new Command.DeleteProfile(profile.GameId, profileId));
    }

    public static ActionContext<State, Command> OnDeleteProfileSucceeded(this ActionContext<State, Command> context, GameSettingsProfileId profileId)
    {
      var state = context.State;

      // The profile must still be in state here, because its GameId is needed to find the game's
      // settings, toasts and bindings.
      if (!state.GameSettingsProfiles.TryGetValue(profileId, out var deletedProfile))
      {
        throw new InvalidOperationException();
      }

      // Removing it before UpdateProfileHotkeys runs means that method, which reads context.State,
      // no longer builds a binding for the deleted profile's hotkey.
      var newState = state with { GameSettingsProfiles = state.GameSettingsProfiles.Remove(profileId) };

      return context
        .WithState(newState)
        .DismissToastsForGame(deletedProfile.GameId, toastInfo => toastInfo is ToastInfo.ProfileToastInfo)
        .UpdateGameSettings(deletedProfile.GameId, s => s.RemoveProfile(profileId, newState.GameSettingsProfiles))
        .UpdateProfileHotkeys(deletedProfile.GameId)
        .PushToast(deletedProfile.GameId, new ToastInfo.ProfileDeleted(), TimeSpan.FromSeconds(3));
    }

    public static ActionContext<State, Command> OnDeleteProfileFailed(this ActionContext<State, Command> context, GameSettingsProfileId profileId, Exception exception)
    {
      if (!context.State.GameSettingsProfiles.TryGetValue(profileId, out var profile))
      {
        throw new InvalidOperationException();
      }

      return context.PushToast(profile.GameId, new ToastInfo.ProfileDeleteFailed(exception.Message));
    }
  }
}
