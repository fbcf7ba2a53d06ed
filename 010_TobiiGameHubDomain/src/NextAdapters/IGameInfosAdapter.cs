/*
 * Loads the known games asynchronously as an immutable list of GameInfo.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.NextAdapters
{
    public interface IGameInfosAdapter
    {
        Task<IImmutableList<GameInfo>> LoadGameInfosAsync();
    }
}
