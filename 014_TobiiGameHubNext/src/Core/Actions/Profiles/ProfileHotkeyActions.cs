using System.Collections.Immutable;
using System.Linq;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
  public static class ProfileHotkeyActions
  {
    /// <summary>
    /// A hotkey press applies the profile exactly like a manual selection.
    /// </summary>
    public static ActionContext<State, Command> SetCurrentProfileViaHotkey(this ActionContext<State, Command> context, GameId gameId, GameSettingsProfileId profileId) =>
      context.ApplyProfile(gameId, profileId);

    // Notes: ADR 18 (9)
    // Update hotkey bindings to include the current set of valid hotkeys.
    // This method needs to be called within the context of an existing action that has modified the game settings object (i.e. adding or removing profiles),
    // because we don't know if the hotkey bindings should be raised or lowered until we know if the profile has been added or removed.

    internal static ActionContext<State, Command> UpdateProfileHotkeys(this ActionContext<State, Command> context, GameId gameId)
    {
      // Rebuilds every profile-switching binding for one game from the current profiles; bindings
      // of other games and other kinds of binding for this game are kept.
      var state = context.State;

      // Since the binding system is based on sending messages over a separate channel, we need to be able to associate a profile
      // with a specific game.
      // Therefore we send a Set current profile via hotkey message with the correct game ID.

      // Remove bindings for this game, if any.
      var updatedHotkeyBindings = state.HotkeyBindings.Where(binding => binding.GameId != gameId ||
                                                                         !(binding.TriggerMessage is Message.SetCurrentProfileViaHotkey));

      // Profiles without a hotkey get no binding, so clearing a profile's hotkey in state is
      // enough to stop listening for it.
      var profileHotkeyBindings = state.GameSettingsProfiles.Values
        .Where(profile => profile.GameId == gameId && profile.Hotkey != null)
        .Select(profile => new HotkeyBinding(gameId, profile.Hotkey!, new Message.SetCurrentProfileViaHotkey(gameId, profile.Id)));

      // Add new updated hotkey bindings for this game, if any.
      var newState = state with { HotkeyBindings = updatedHotkeyBindings.Concat(profileHotkeyBindings).ToImmutableArray() };

      // Running this twice gives the same bindings, since old ones for the game are always removed
      // first.
      return context.WithState(newState);
    }
  }
}
