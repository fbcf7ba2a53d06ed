/*
 * Toast bookkeeping: Toasts maps each id to its toast, ToastIdsByGameId holds a stack of ids per
 * game with the newest on top, and IdGenerator is the next id to hand out. Pushing adds to both
 * maps and advances the counter, unless a toast with equal info is already shown for that game.
 * Dismissing removes from both maps, and a game whose stack becomes empty loses its key, so a
 * missing key means the game has no toasts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions.Toasts {
    public static class ToastActions {
        public static ActionContext<State, Command>
            DismissToast(this ActionContext<State, Command> context, ToastId toastId) {
            var state = context.State;
            // Unknown ids, or toasts whose game has no stack, leave the context unchanged, which
            // makes a late auto-dismiss harmless.
            if (state.ToastState.Toasts.TryGetValue(toastId, out var toast) &&
                state.ToastState.ToastIdsByGameId.TryGetValue(toast.GameId, out var toastIds)) {
                // The ids are pushed back oldest first, so the remaining ids keep their order.
                // For example, the stack 3,2,1 with 2 removed becomes 3,1.
                var newToastIds = ImmutableStack<ToastId>.Empty;
                foreach (var id in toastIds.Reverse()) {
                    if (id != toastId) {
                        newToastIds = newToastIds.Push(id);
                    }
                }

                // Removing an empty stack lets PushToast take its first-toast branch for that game
                // next time.
                var newToastIdsByGameId = newToastIds.IsEmpty
                    ? state.ToastState.ToastIdsByGameId.Remove(toast.GameId)
                    : state.ToastState.ToastIdsByGameId.SetItem(toast.GameId, newToastIds);

                var newState = state with {
                    ToastState = state.ToastState with {
                        Toasts = state.ToastState.Toasts.Remove(toastId),
                        ToastIdsByGameId = newToastIdsByGameId
                    }
                };
                return context.WithState(newState);
            }
            else {
                return context;
            }
        }

        internal static ActionContext<State, Command> DismissToastsForGame(this ActionContext<State, Command> context,
            GameId gameId, Func<ToastInfo, bool> predicate) {
            var state = context.State;
            if (state.ToastState.ToastIdsByGameId.TryGetValue(gameId, out var toastIds)) {
                var newToasts = state.ToastState.Toasts;
                // As in DismissToast, the rebuilt stack keeps its order.
                var newToastIds = ImmutableStack<ToastId>.Empty;
                foreach (var toastId in toastIds.Reverse()) {
                    // An id whose toast is missing from Toasts stays in the stack, since only ids
                    // with a matching toast are dropped.
                    if (state.ToastState.Toasts.TryGetValue(toastId, out var toast) &&
                        predicate(toast.Info)) {
                        // newToasts starts from the old map and shrinks with each match, while
                        // lookups still read the old map.
                        newToasts = newToasts.Remove(toastId);
                    }
                    else {
                        newToastIds = newToastIds.Push(toastId);
                    }
                }

                var newToastIdsByGameId = newToastIds.IsEmpty
                    ? state.ToastState.ToastIdsByGameId.Remove(gameId)
                    : state.ToastState.ToastIdsByGameId.SetItem(gameId, newToastIds);

                var newState = state with {
                    ToastState = state.ToastState with {
                        Toasts = newToasts,
                        ToastIdsByGameId = newToastIdsByGameId
                    }
                };
                return context.WithState(newState);
            }
            else {
                return context;
            }
        }

        internal static ActionContext<State, Command> PushToast(this ActionContext<State, Command> context,
            GameId gameId, ToastInfo toastInfo, TimeSpan? autoDismissDuration = null) {
            var state = context.State;
            // Example: with IdGenerator at 5 the new toast gets id 5 and the counter moves to 6,
            // and for a game whose stack is 3,1 the stack becomes 5,3,1.
            var toastId = new ToastId(state.ToastState.IdGenerator);
            var toast = new Toast(toastId, gameId, toastInfo);

            ToastState newToastState;
            if (state.ToastState.ToastIdsByGameId.TryGetValue(gameId, out var toastIds)) {
                // A toast with equal info already shown for the game makes this a no-op, and the
                // counter is not advanced.
                if (toastIds.Any(id => state.ToastState.Toasts.TryGetValue(id, out var existingToast) && existingToast.Info == toastInfo)) {
                    return context;
                }
                
                newToastState = new ToastState(
                    state.ToastState.Toasts.Add(toastId, toast),
                    state.ToastState.ToastIdsByGameId.SetItem(gameId, toastIds.Push(toastId)),
                    state.ToastState.IdGenerator + 1);
            }
            else {
                // First toast for the game: a new one-element stack is added under its id.
                newToastState = new ToastState(
                    state.ToastState.Toasts.Add(toastId, toast),
                    state.ToastState.ToastIdsByGameId.Add(gameId, ImmutableStack.Create(toastId)),
                    state.ToastState.IdGenerator + 1);
            }

            var newState = state with {ToastState = newToastState};

            // Auto-dismiss is a delayed DismissToast message, and if the user dismisses first,
            // that later message finds no toast and changes nothing.
            if (autoDismissDuration.HasValue) {
                return context.WithState(newState).WithCommand(new Command.DelayedDispatch(
                    new Message.DismissToast(toastId), autoDismissDuration.Value));
            }
            else {
                return context.WithState(newState);
            }
        }
    }
}
