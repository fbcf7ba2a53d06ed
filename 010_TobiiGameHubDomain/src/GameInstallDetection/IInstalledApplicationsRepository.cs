/*
 * Store of detected installed applications, refreshed asynchronously, that also resolves install
 * directories from a query or a regular-expression string.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public interface IInstalledApplicationsRepository
    {
        Task RefreshAsync();
        IEnumerable<IInstalledApplicationInformation> GetAll();
        DirectoryInfo[] DetectInstallLocation(IInstallQuery query);
        DirectoryInfo[] DetectInstallLocationByRegex(string regex);
    }
}
