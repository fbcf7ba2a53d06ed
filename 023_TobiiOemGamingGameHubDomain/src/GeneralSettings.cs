/*
 * Exposes a fixed version string and two plain on/off flags, while scanning for games, checking
 * for updates and choosing scan folders do nothing.
 */
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    public class GeneralSettings : IGeneralSettings
    {
        public string CurrentVersion => "3.0.1.5";

        public bool AutoStart { get; set; }

        public bool AutoCheckForUpdates { get; set; }

        public void ScanForGames()
        {
        }

        public void CheckForUpdates()
        {
        }

        public void ChooseScanFolders(string folder)
        {
        }
    }
}
