/*
 * Navigation reducers: selecting a game stores its id and makes sure its profiles are loaded, and
 * going back clears the selection.
 */
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Actions.Profiles;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions {
    public static class NavigationActions {
        public static ActionContext<State, Command> GoBackFromGame(this ActionContext<State, Command> context) {
            // Only the selection is cleared, and the active game is a separate field that stays as
            // it is.
            var state = context.State with {SelectedGameId = null};
            return context.WithState(state);
        }

        public static ActionContext<State, Command> SelectGame(this ActionContext<State, Command> context,
            GameId gameId) {
            var state = context.State with {SelectedGameId = gameId};
            return context.WithState(state).EnsureProfilesLoaded(gameId);
        }
    }
}
