/*
 * Activation reducers: activating a game records its id as the active game and makes sure its
 * profiles are loaded, while deactivating clears the active id.
 */
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Profiles;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions {
    public static class GameActivationActions {
        public static ActionContext<State, Command> DeactivateGame(this ActionContext<State, Command> context) {
            // Only the active id changes, and every other part of state is kept.
            var newState = context.State with {ActiveGameId = null};
            return context.WithState(newState);
        }

        public static ActionContext<State, Command> ActivateGame(this ActionContext<State, Command> context,
            GameId gameId) {
            var newState = context.State with {ActiveGameId = gameId};
            return context.WithState(newState).EnsureProfilesLoaded(gameId);
        }
    }
}
