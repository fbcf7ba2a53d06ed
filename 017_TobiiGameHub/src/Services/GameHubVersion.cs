/*
 * Reports the installed version as text, using the LocalBuild marker when the installation API
 * gives no installed version, and derives the beta and local-build flags from that text.
 */
using Tobii.Gaming.Squirrel.Net;
using Tobii.GameHub.Core;

namespace Tobii.GameHub.Services
{
    public class GameHubVersion : IVersion
    {
        public const string LocalBuild = "LocalBuild";
        private readonly IInstallationApi _installationApi;

        public string CurrentVersion => _installationApi.CurrentlyInstalledVersion?.ToString() ?? LocalBuild;

        /// <summary>
        /// This is a case-insensitive substring test, so for example "1.4.0-Beta2" counts as beta.
        /// </summary>
        public bool IsBeta => CurrentVersion.ToString().IndexOf("beta", System.StringComparison.OrdinalIgnoreCase) >= 0;

        public bool IsLocalBuild => CurrentVersion == LocalBuild;

        public GameHubVersion(IInstallationApi installationApi) => _installationApi = installationApi;
    }
}
