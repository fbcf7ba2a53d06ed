using System.Collections.Generic;
using System.Threading.Tasks;
using Tobii.Oem.Gaming.Common.Registry;

namespace Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection
{
    /// <summary>
    /// The name and install path of one application, as a detector found it.
    /// </summary>
    public interface IInstalledApplicationInformation
    {
        string Name { get; }

        string InstallPath { get; }
    }

    public interface IInstallQuery
    {
        string DisplayName { get; }

        string UninstallName { get; }
    }

    public interface IInstalledApplicationsRepository
    {
        Task InitializeAsync();

        IInstalledApplicationInformation GetByQuery(IInstallQuery query);
    }

    public interface IApplicationInstallationDetector
    {
        bool CanRun { get; }

        Task<ICollection<IInstalledApplicationInformation>> FindApplicationsAsync();
    }

    /// <summary>
    /// Maps a string to a form in which equal results mean the inputs count as the same.
    /// </summary>
    public interface IStringEqualizer
    {
        string Process(string input);
    }

    /// <summary>
    /// The install location an application's Windows uninstall entry gives, found by display name
    /// as for drivers.
    /// </summary>
    public class ApplicationUninstallRegistryKey : DriverUninstallRegistryKey
    {
        /// <summary>
        /// Only passes the display name through. All lookup behaviour comes from the driver key
        /// base class.
        /// </summary>
        public ApplicationUninstallRegistryKey(string uninstallRegistryKeyDisplayName)
            : base(uninstallRegistryKeyDisplayName)
        {
        }
    }
}
