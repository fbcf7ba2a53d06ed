using System.Collections.Generic;
using System.Threading.Tasks;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.ServiceInterfaces
{
    /// <summary>
    /// Provides information about known games.
    /// </summary>
    public interface IGameInfoService
    {
        // It's async to make errors happen on background thread (and avoid breaking Reactive stream)
        Task<IEnumerable<GameInfo>> LoadAllGameInfosAsync(bool fetchOnline);
    }
}
