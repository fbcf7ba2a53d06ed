/*
 * Asks the game info service to load all game infos, passing whether to fetch online, and wraps
 * the returned sequence in an immutable array inside an OnGameInfosLoaded message.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.ServiceInterfaces;

namespace Tobii.GameHub.Next.Core.Effects;

public static class GameInfoEffects
{
    public static Task LoadGameInfosAsync(EffectContext<IGameInfoService, Message> context, bool fetchOnline)
        => context.ExecuteAsync(
            service => service.LoadAllGameInfosAsync(fetchOnline),
            onSuccess: gameInfos => new Message.OnGameInfosLoaded(gameInfos.ToImmutableArray()));
}
