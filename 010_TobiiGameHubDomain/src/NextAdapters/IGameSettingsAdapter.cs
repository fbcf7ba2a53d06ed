/*
 * Asynchronous access to stored game settings: running migrations, loading them as an immutable
 * list, and registering defaults.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.NextAdapters
{
    public interface IGameSettingsAdapter
    {
        Task RunMigrationsAsync();
        Task<IImmutableList<GameSettings>> LoadGameSettingsAsync();
        Task SetDefaultSettingsAsync(IImmutableList<GameSettings> defaultSettings);
    }
}
