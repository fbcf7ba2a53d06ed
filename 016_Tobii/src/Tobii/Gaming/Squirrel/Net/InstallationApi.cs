/*
 * Public contract for an app's install and update operations: first-run detection, version lookup,
 * update apply, restart and shortcut handling, plus chained handlers for installer command-line
 * hooks.
 */
using System;
using System.Threading.Tasks;
using NuGet;

namespace Tobii.Gaming.Squirrel.Net
{
    public interface IInstallationApi : IInstallationCommandLineHandler
    {
        bool IsFirstRun { get; }

        SemanticVersion CurrentlyInstalledVersion { get; }
        Task<SemanticVersion> CheckForAndApplyUpdatesAsync();
        Task RestartApplicationAsync(Action shutdownOverride = null);

        void CreateShortcuts(bool desktop = true, bool startMenu = true);
        void RemoveAllShortcuts();
    }

    /// <summary>
    /// Each registration returns the handler itself, so calls can be chained fluently.
    /// </summary>
    public interface IInstallationCommandLineHandler
    {
        IInstallationCommandLineHandler OnInitialInstall(Action<SemanticVersion> handle);
        IInstallationCommandLineHandler OnUpdate(Action<SemanticVersion> handle);
        IInstallationCommandLineHandler OnUninstall(Action<SemanticVersion> handle);
    }
}
