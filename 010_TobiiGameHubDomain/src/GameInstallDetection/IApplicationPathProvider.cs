/*
 * Asynchronously locates an application's path and returns it as a string.
 */
using System.Threading.Tasks;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public interface IApplicationPathProvider
    {
        Task<string> FindPathAsync();
    }
}
