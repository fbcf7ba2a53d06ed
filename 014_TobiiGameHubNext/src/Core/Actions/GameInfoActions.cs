/*
 * Game info reducers: loading issues a command whose flag tells whether any infos are already in
 * state, and the loaded list then becomes the stored infos keyed by Id.
 */
using System.Collections.Immutable;
using AbreVinci.Embryo.Core;
using System.Linq;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions {
    public static class GameInfoActions {
        public static ActionContext<State, Command> LoadGameInfos(this ActionContext<State, Command> context) {
            var state = context.State;
            return context.WithCommand(new Command.LoadGameInfosAsync(state.GameInfos.Any()));
        }

        public static ActionContext<State, Command> OnGameInfosLoaded(this ActionContext<State, Command> context,
            IImmutableList<GameInfo> gameInfos) {
            // The new dictionary replaces the old one rather than merging with it, so infos
            // missing from the new list are dropped.
            var state = context.State with {
                GameInfos = gameInfos.ToImmutableDictionary(info => info.Id, info => info)
            };
            return context.WithState(state);
        }
    }
}
