/*
 * Implements the installation API on top of a Squirrel update manager. Each operation asks the
 * factory for a fresh manager and disposes it when done, so no manager is shared between calls.
 * Hook registrations inspect the stored command-line arguments and, on a match, run the handler
 * and then exit the process. Exit and restart behaviour are injected, which lets callers replace
 * them. Failures in update and shortcut operations are logged and rethrown, while a failed version
 * lookup is logged and turned into null.
 */
using System;
using System.Threading.Tasks;
using NuGet;
using Tobii.Gaming.Common.Net.Abstractions;
using Squirrel;
using ILogger = Tobii.Gaming.Common.Net.Abstractions.ILogger;

namespace Tobii.Gaming.Squirrel.Net.Internal
{
    internal class InstallationApi : IInstallationApi
    {
        /// <summary>
        /// Called once per operation; the result is disposed at the end of that operation.
        /// </summary>
        private readonly Func<IUpdateManager> _createUpdateManager;
        private readonly ILogger _logger;
        private readonly string _exeName;
        private readonly string[] _commandLineArguments;
        private readonly Action<int> _exit;
        private readonly Func<string, Task> _restartAppWhenExited;

        public InstallationApi(Func<IUpdateManager> createUpdateManager, ILogger logger, string exeName, string[] commandLineArguments, 
            Action<int> exit, Func<string, Task> restartAppWhenExited)
        {
            _createUpdateManager = createUpdateManager;
            _logger = logger;
            _exeName = exeName;
            _commandLineArguments = commandLineArguments;
            _exit = exit;
            _restartAppWhenExited = restartAppWhenExited;
        }

        /// <summary>
        /// True only when the first argument is exactly "--squirrel-firstrun"; an empty argument
        /// list gives false.
        /// </summary>
        public bool IsFirstRun => _commandLineArguments.Length >= 1 && _commandLineArguments[0] == "--squirrel-firstrun";

        public SemanticVersion CurrentlyInstalledVersion
        {
            get
            {
                // Any failure, including in the factory, makes this return null instead of
                // throwing.
                try
                {
                    using (var updateManager = _createUpdateManager())
                    {
                        return updateManager.CurrentlyInstalledVersion();
                    }
                }
                catch (Exception)
                {
                    _logger?.Write(LogEntrySeverity.Warning, "Cannot get currently installed version, assuming local build!");
                    return null;
                }
            }
        }

        public IInstallationCommandLineHandler OnInitialInstall(Action<SemanticVersion> handle)
        {
            // Runs only when the process was started with "--squirrel-install" and a version;
            // otherwise nothing happens.
            OnHook("--squirrel-install", handle);
            return this;
        }

        public IInstallationCommandLineHandler OnUpdate(Action<SemanticVersion> handle)
        {
            OnHook("--squirrel-updated", handle);
            return this;
        }

        public IInstallationCommandLineHandler OnUninstall(Action<SemanticVersion> handle)
        {
            OnHook("--squirrel-uninstall", handle);
            return this;
        }

        public async Task<SemanticVersion> CheckForAndApplyUpdatesAsync()
        {
            try
            {
                using (var updateManager = _createUpdateManager())
                {
                    // UpdateApp checks, downloads and applies releases; a null result (no release
                    // applied) makes the method return null.
                    var release = await updateManager.UpdateApp();
                    return release?.Version;
                }
            }
            catch (Exception e)
            {
                _logger?.Write(LogEntrySeverity.Error, e, "Cannot update application");
                throw;
            }
        }

        public async Task RestartApplicationAsync(Action shutdownOverride = null)
        {
            // Restart is scheduled before shutdown so it can fire once this process ends; an
            // override replaces the exit call.
            await _restartAppWhenExited(_exeName);
            if (shutdownOverride != null)
            {
                shutdownOverride();
            }
            else
            {
                _exit(0);
            }
        }

        public void CreateShortcuts(bool desktop = true, bool startMenu = true)
        {
            try
            {
                using (var updateManager = _createUpdateManager())
                {
                    // Flags are OR-ed together, so passing false for both leaves the location set
                    // empty.
                    var locations = default(ShortcutLocation);
                    if (desktop)
                        locations |= ShortcutLocation.Desktop;
                    if (startMenu)
                        locations |= ShortcutLocation.StartMenu;

                    updateManager.CreateShortcutsForExecutable(_exeName, locations, false, null, null);
                }
            }
            catch (Exception e)
            {
                _logger?.Write(LogEntrySeverity.Error, e, "Failed to create shortcut(s).");
                throw;
            }
        }

        public void RemoveAllShortcuts()
        {
            try
            {
                using (var updateManager = _createUpdateManager())
                {
                    // Both desktop and start-menu shortcuts are removed in one call.
                    updateManager.RemoveShortcutsForExecutable(_exeName, ShortcutLocation.Desktop|ShortcutLocation.StartMenu);
                }
            }
            catch (Exception e)
            {
                _logger?.Write(LogEntrySeverity.Error, e, "Failed to remove shortcuts.");
                throw;
            }
        }

        /// <summary>
        /// Handles one installer hook. Example: arguments ["--squirrel-updated", "1.2.3"] passed
        /// with "--squirrel-updated" parse 1.2.3, run the handler, then exit with code 0.
        /// </summary>
        private void OnHook(string argument, Action<SemanticVersion> handle)
        {
            // Exactly two arguments are needed (hook name and version); any other count ignores
            // every hook.
            if (_commandLineArguments.Length != 2)
                return;

            if (_commandLineArguments[0] != argument)
                return;

            // Parsing happens outside the try, so a bad version string throws to the caller
            // instead of exiting.
            var version = _commandLineArguments[1].ToSemanticVersion();

            try
            {
                handle(version);
                // On success the process exits right after the handler, so hooks registered later
                // in the chain never run.
                _exit(0);
            }
            catch (Exception)
            {
                // A handler exception becomes exit code -1 rather than propagating.
                _exit(-1);
            }
        }
    }
}
