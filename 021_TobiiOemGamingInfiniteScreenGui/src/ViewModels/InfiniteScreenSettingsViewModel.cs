/*
 * Backs the settings tab: the autostart toggle, version display and update checks, and a support
 * link. The constructor captures the last notified downloadable version and the running version,
 * then subscribes to the monitor's found and not-found events. A manual check shows the Checking
 * text, disables its button and runs the check on a background task. Either event handler then
 * re-enables the button and calls UpdateVersionViewState, which compares the two versions to
 * choose between the download and check-again controls. OnViewAttached resets this state each time
 * a view attaches.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Registry;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties;
using Caliburn.Micro;
using Screen = Caliburn.Micro.Screen;
using System.Windows;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public class InfiniteScreenSettingsViewModel : Screen, IMainScreenViewModelItem
    {
        private readonly AutostartRegistryKey _autostartRegistryKey;
        private readonly IApplicationVersionMonitor _applicationVersionMonitor;
        private readonly InfiniteScreenRegistryKey _infiniteScreenRegistryKey;
        private readonly IUsageStatisticsRecorder _usageStatisticsRecorder;
        private bool _canCheckForNewVersionButton;
        private string _versionNotificationText;
        private Visibility _checkForNewVersionVisibility;
        private Visibility _downloadNewVersionVisibility;
        private Visibility _versionNotificationTextVisibility;

        /// <summary>
        /// _latestVersion changes only when the found event arrives; _currentVersion is fixed at
        /// construction.
        /// </summary>
        private Version _latestVersion;
        private readonly Version _currentVersion;

        public InfiniteScreenSettingsViewModel(
            AutostartRegistryKey autostartRegistryKey,
            IApplicationVersionMonitor applicationVersionMonitor,
            InfiniteScreenRegistryKey infiniteScreenRegistryKey,
            IUsageStatisticsRecorder usageStatisticsRecorder)
        {
            DisplayName = Resources.SettingsTab;
            _autostartRegistryKey = autostartRegistryKey;
            _applicationVersionMonitor = applicationVersionMonitor;
            _infiniteScreenRegistryKey = infiniteScreenRegistryKey;
            _usageStatisticsRecorder = usageStatisticsRecorder;

            // Autostart is switched on by default only on the first run; later runs leave the
            // registry value as the user set it.
            if (_infiniteScreenRegistryKey.IsFirstRun)
            {
                _autostartRegistryKey.Enable();
            }

            _latestVersion = _applicationVersionMonitor.LatestNotifiedDownloadableVersion.Version;
            _currentVersion = _applicationVersionMonitor.CurrentVersion;

            _applicationVersionMonitor.NewDownloadableVersionAvailable += ApplicationVersionMonitorNewApplicationVersionFoundEventHandler;
            _applicationVersionMonitor.NewDownloadableVersionNotAvailable += ApplicationVersionMonitorNewApplicationVersionNotFoundEventHandler;
        }

        /// <summary>
        /// Runs whenever a view attaches. The check button is re-enabled and the notification text
        /// hidden before UpdateVersionViewState. In its up-to-date branch that method leaves the
        /// text's visibility untouched, so the text stays hidden until the user asks for a check,
        /// while a newer version makes it visible at once.
        /// </summary>
        protected override void OnViewAttached(object view, object context)
        {
            CanCheckForNewVersionButton = true;
            VersionNotificationTextVisibility = Visibility.Hidden;
            UpdateVersionViewState();
            base.OnViewAttached(view, context);
        }

        public string Icon => "SettingsTabIcon";

        /// <summary>
        /// ToString(4) formats major, minor, build and revision, and System.Version throws if any
        /// of those components is undefined.
        /// </summary>
        public string CurrentVersion => _currentVersion.ToString(4);

        public Visibility VersionNotificationTextVisibility
        {
            get { return _versionNotificationTextVisibility; }
            set
            {
                _versionNotificationTextVisibility = value;
                NotifyOfPropertyChange();
            }
        }
        public string VersionNotificationText
        {
            get { return _versionNotificationText; }
            set
            {
                _versionNotificationText = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Reads the registry on every get, so it reflects the key's present state; setting true or
        /// false enables or disables autostart directly.
        /// </summary>
        public bool IsAutostartEnabled
        {
            get { return _autostartRegistryKey.ValueExists; }
            set
            {
                if (value)
                {
                    _autostartRegistryKey.Enable();
                }
                else
                {
                    _autostartRegistryKey.Disable();
                }
            }
        }

        public bool CanCheckForNewVersionButton
        {
            get { return _canCheckForNewVersionButton; }
            set
            {
                _canCheckForNewVersionButton = value;
                NotifyOfPropertyChange();
            }
        }

        public Visibility CheckForNewVersionVisibility
        {
            get { return _checkForNewVersionVisibility; }
            set
            {
                _checkForNewVersionVisibility = value;
                NotifyOfPropertyChange();
            }
        }

        public Visibility DownloadNewVersionVisibility
        {
            get { return _downloadNewVersionVisibility; }
            set
            {
                _downloadNewVersionVisibility = value;
                NotifyOfPropertyChange();
            }
        }


        public void DownloadNewVersionButton()
        {
            // Opens the download address held by the monitor rather than one derived from
            // _latestVersion.
            Process.Start(_applicationVersionMonitor.LatestNotifiedDownloadableVersion.DownloadUrl.ToString());
        }

        public void CheckForNewVersionButton()
        {
            // The text becomes visible with the Checking message before the background work
            // starts. The disabled button blocks a second check until one of the handlers
            // re-enables it.
            VersionNotificationTextVisibility = Visibility.Visible;
            CanCheckForNewVersionButton = false;
            VersionNotificationText = Resources.Checking;
            Task.Run(() =>
            {
                // The delay keeps the Checking text on screen for at least REFRESH_STATUS_DELAY_MS
                // before the monitor is asked to check. The result comes back through the two
                // event handlers, not through this task.
                Thread.Sleep(REFRESH_STATUS_DELAY_MS);
                _applicationVersionMonitor.CheckForNewVersion();
            });
        }

        private void UpdateVersionViewState()
        {
            // Uses System.Version comparison. A newer latest version shows the download button,
            // with that version appended to the message. Otherwise the check button returns and
            // the text reports the latest known version as up to date.
            if (_latestVersion > _currentVersion)
            {
                VersionNotificationTextVisibility = Visibility.Visible;
                VersionNotificationText = Resources.NewVersionAvailableSettings + _latestVersion;
                CheckForNewVersionVisibility = Visibility.Collapsed;
                DownloadNewVersionVisibility = Visibility.Visible;
            }
            else
            {
                CheckForNewVersionVisibility = Visibility.Visible;
                DownloadNewVersionVisibility = Visibility.Collapsed;
                VersionNotificationText = _latestVersion + Resources.UpToDate;
            }
        }

        private void ApplicationVersionMonitorNewApplicationVersionFoundEventHandler(object sender, NewDownloadableVersionAvailableEventArgs newDownloadableVersionAvailableEventArgs)
        {
            CanCheckForNewVersionButton = true;
            // Only the found event updates _latestVersion; the not-found handler keeps the
            // previous value and just refreshes the view.
            _latestVersion = newDownloadableVersionAvailableEventArgs.DownloadableVersion.Version;
            UpdateVersionViewState();
        }

        private void ApplicationVersionMonitorNewApplicationVersionNotFoundEventHandler(object sender, EventArgs eventArgs)
        {
            CanCheckForNewVersionButton = true;
            UpdateVersionViewState();
        }

        public string HelpUrl => ConfigurationManager.AppSettings["HelpUrl"];

        public void OpenGameHubSupport()
        {
            // The usage event is recorded before the support page from the HelpUrl setting is
            // opened.
            _usageStatisticsRecorder.Record("goto.web.support");
            Process.Start(HelpUrl);
        }

        private const int REFRESH_STATUS_DELAY_MS = 1000;
    }
}
