/*
 * Immutable toast state that maps toasts by id and keeps a stack of toast ids for each game.
 * Initial starts with both maps empty and the id counter at 1.
 */
using System.Collections.Immutable;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Model;

public sealed record ToastState(
    IImmutableDictionary<ToastId, Toast> Toasts,
    IImmutableDictionary<GameId, IImmutableStack<ToastId>> ToastIdsByGameId,
    int IdGenerator)
{
    public static readonly ToastState Initial = new ToastState(ImmutableDictionary<ToastId, Toast>.Empty, ImmutableDictionary<GameId, IImmutableStack<ToastId>>.Empty, 1);

}
