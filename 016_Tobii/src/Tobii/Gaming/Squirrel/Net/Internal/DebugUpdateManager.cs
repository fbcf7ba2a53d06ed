/*
 * Fake update manager used in test mode. Update checks pause four seconds and then report one full
 * release at the configured version. Every other operation does nothing and completes at once,
 * returning null where a value is expected. With no installed version reported, callers treat the
 * app as a local build.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Squirrel;
using Microsoft.Win32;
using NuGet;

namespace Tobii.Gaming.Squirrel.Net.Internal
{
    internal class DebugUpdateManager : IUpdateManager
    {
        /// <summary>
        /// Version placed in the single release entry that every update check returns.
        /// </summary>
        private readonly SemanticVersion _latestVersion;
        /// <summary>
        /// Pause callback; the bootstrapper passes Thread.Sleep, which blocks the calling thread.
        /// </summary>
        private readonly Action<TimeSpan> _sleep;

        public DebugUpdateManager(SemanticVersion latestVersion, Action<TimeSpan> sleep)
        {
            _latestVersion = latestVersion;
            _sleep = sleep;
        }

        public Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false, Action<int> progress = null)
        {
            // One full-package entry is parsed for _latestVersion; the hash and size fields are
            // fixed text.
            var entries = new[] {ReleaseEntry.ParseReleaseEntry($"BADC0DE8DEADBEEF15101FACEA1011D1A810BED5 App-{_latestVersion}-full.nupkg 5031173")};
            // No current release is given, only the fake entry as available.
            var updateInfo = UpdateInfo.Create(null, entries, string.Empty);

            // The pause runs before the already-completed task is returned, so the caller's thread
            // waits the full four seconds.
            _sleep(TimeSpan.FromSeconds(4));
            return Task.FromResult(updateInfo);
        }

        public Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null)
        {
            return Task.CompletedTask;
        }

        public Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null)
        {
            return Task.FromResult((string)null);
        }

        public Task FullInstall(bool silentInstall, Action<int> progress = null)
        {
            return Task.CompletedTask;
        }

        public Task FullUninstall()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returning null leads InstallationApi.CurrentlyInstalledVersion to return null as well.
        /// </summary>
        public SemanticVersion CurrentlyInstalledVersion(string executable = null)
        {
            return null;
        }

        public Task<RegistryKey> CreateUninstallerRegistryEntry(string uninstallCmd, string quietSwitch)
        {
            return Task.FromResult<RegistryKey>(null);
        }

        public Task<RegistryKey> CreateUninstallerRegistryEntry()
        {
            return Task.FromResult<RegistryKey>(null);
        }

        public void RemoveUninstallerRegistryEntry()
        {
        }

        public void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly, string programArguments, string icon)
        {
        }

        public void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations)
        {
        }

        public void Dispose()
        {
        }
    }
}
