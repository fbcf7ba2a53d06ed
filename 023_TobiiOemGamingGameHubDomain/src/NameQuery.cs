/*
 * Carries a display name and an uninstall name as an install query, and SupportedApplication fills
 * them with its title and registry display name.
 */
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    public class NameQuery : IInstallQuery
    {
        public NameQuery(string displayName, string uninstallName)
        {
            DisplayName = displayName;
            UninstallName = uninstallName;
        }

        public string DisplayName { get; }
        public string UninstallName { get; }
    }
}
