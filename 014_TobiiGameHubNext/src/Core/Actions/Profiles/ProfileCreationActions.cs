using System;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Toasts;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
  // Notes: ADR 18 (11)
  public static class ProfileCreationActions
  {
    /// <summary>
    /// Only queues the create command; state changes wait for OnCreateProfileSucceeded, which
    /// receives the same profile and unbind target.
    /// </summary>
    internal static ActionContext<State, Command> CreateProfile(this ActionContext<State, Command> context, GameSettingsProfile profile, GameSettingsProfileId? profileIdToUnbindHotkeyFrom) =>
      context.WithCommand(new Command.CreateProfileAsync(profile, profileIdToUnbindHotkeyFrom));

    /// <summary>
    /// If the id to unbind from is missing from the state, the profile is created as if no hotkey
    /// was taken over, and the short-lived toast is shown.
    /// </summary>
    public static ActionContext<State, Command> OnCreateProfileSucceeded(this ActionContext<State, Command> context, GameSettingsProfile profile, GameSettingsProfileId? profileIdToUnbindHotkeyFrom)
    {
      var state = context.State;

      // Extract the profile containing the hotkey before creating the new profile.
      var profileForUnboundHotkey = profileIdToUnbindHotkeyFrom.HasValue &&
                                    state.GameSettingsProfiles.TryGetValue(profileIdToUnbindHotkeyFrom.Value, out var foundProfile)
        ? foundProfile
        : null;

      // Create the new profile and start listening for its hotkey.
      var newState = state with
      {
        GameSettingsProfiles = profileForUnboundHotkey == null
          ? state.GameSettingsProfiles.SetItem(profile.Id, profile)
          : state.GameSettingsProfiles
            .SetItem(profile.Id, profile)
            .SetItem(profileForUnboundHotkey.Id, profileForUnboundHotkey with { Hotkey = null })
      };

      // Which toast is shown and how long it stays both follow from whether a profile actually
      // lost its hotkey.
      var toastInfo = profileForUnboundHotkey == null
        ? (ToastInfo)new ToastInfo.ProfileCreated()
        : new ToastInfo.ProfileCreatedWithHotkeyUnassigned(profileForUnboundHotkey.Name);

      // Show a toast containing information that the created profile's hotkey (if any) has replaced an existing hotkey.
      // In contrast to other toasts, this one remains until it is dismissed by the user.
      var displayInterval = profileForUnboundHotkey == null
        ? TimeSpan.FromSeconds(3)
        : (TimeSpan?)null;

      // State is set first so UpdateProfileHotkeys reads the new profile and the cleared hotkey;
      // earlier profile toasts for the game are dismissed before the new one is pushed.
      return context
        .WithState(newState)
        .DismissToastsForGame(profile.GameId, info => info is ToastInfo.ProfileToastInfo)
        .UpdateGameSettings(profile.GameId, s => s.AddProfile(profile))
        .UpdateProfileHotkeys(profile.GameId)
        .PushToast(profile.GameId, toastInfo, displayInterval);
    }

    /// <summary>
    /// No state is touched on failure; only a toast with the exception message is shown.
    /// </summary>
    public static ActionContext<State, Command> OnCreateProfileFailed(this ActionContext<State, Command> context, GameSettingsProfile profile, Exception exception) =>
      context.PushToast(profile.GameId, new ToastInfo.ProfileCreationFailed(exception.Message));
  }
}
