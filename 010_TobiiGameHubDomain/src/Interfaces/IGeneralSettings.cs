/*
 * Application-wide settings: version, autostart and update-check flags, plus actions to scan for
 * games, check for updates and choose scan folders.
 */
namespace Tobii.GameHub.Domain.Interfaces
{
    public interface IGeneralSettings
    {
        string CurrentVersion { get; }
        bool AutoStart { get; set; }
        bool AutoCheckForUpdates { get; set; }

        void ScanForGames();
        void CheckForUpdates();
        void ChooseScanFolders(string folder);
    }
}
