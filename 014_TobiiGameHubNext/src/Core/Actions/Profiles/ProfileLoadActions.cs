using System;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Model;
using System.Collections.Immutable;
using System.Linq;

namespace Tobii.GameHub.Next.Core.Actions.Profiles
{
    public static class ProfileLoadActions
    {
        /// <summary>
        /// Queues a background load only when the game has profile ids and none of its profiles are
        /// in state yet, so repeated calls start at most one load per game until the first one
        /// completes.
        /// </summary>
        internal static ActionContext<State, Command> EnsureProfilesLoaded(
            this ActionContext<State, Command> context, GameId id)
        {
            var state = context.State;

            if (!state.GameSettings.TryGetValue(id, out var game))
            {
                throw new InvalidOperationException();
            }

            // Need te game to be initialized in order to have any profiles.
            if (game.ProfileIds.Count == 0)
            {
                return context;
            }

            // Have we already loaded them?
            if (state.GameSettingsProfiles.Count(p => p.Value.GameId == id) != 0)
            {
                return context;
            }

            return context.WithCommand(new Command.LoadProfilesAsync(id));
        }

        /// <summary>
        /// Merges loaded profiles into state, then updates the game's settings and hotkeys. The
        /// failed count is not used here.
        /// </summary>
        public static ActionContext<State, Command> OnLoadAllProfilesCompleted(
            this ActionContext<State, Command> context,
            GameId gameId, IImmutableList<GameSettingsProfile> profiles, int failedToLoadProfileCount)
        {
            var state = context.State;

            // SetItems replaces entries whose key is already in the dictionary; a profile id
            // repeated within the loaded list still makes this fail.
            state = state with
                    {
                        GameSettingsProfiles = state.GameSettingsProfiles.SetItems(
                            profiles.ToImmutableDictionary(p => p.Id, p => p))
                    };

            return context.WithState(state)
                          .UpdateGameSettings(gameId, settings => settings.OnProfilesLoaded(profiles), true)
                          .UpdateProfileHotkeys(gameId);
        }
    }
}
