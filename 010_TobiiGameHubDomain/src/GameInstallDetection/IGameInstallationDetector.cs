/*
 * Asynchronously finds installed applications, each described by a name and its install paths.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public interface IGameInstallationDetector
    {
        Task<ICollection<IInstalledApplicationInformation>> FindApplicationsAsync();
    }
}
