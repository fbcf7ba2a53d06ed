/*
 * Predicate that decides, from a game's GameInfo, whether the game passes a filter.
 */
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.Filtering
{
    public interface IGameFilter
    {
        bool Filter(GameInfo info);
    }
}
