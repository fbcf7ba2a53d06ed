/*
 * Owns the system tray icon and its context menu, and turns Windows Forms clicks into plain events
 * for other code. The constructor shows the icon at once and subscribes to the version monitor, so
 * a newly found version shows a balloon tip; clicking it opens the latest notified download
 * address. Double-click and the open, check-for-update and quit menu items raise the matching
 * events, and check-for-update first asks the monitor to check. Disposing removes the icon and
 * clears the field.
 */
using Tobii.Oem.Gaming.Common.Logging;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Forms;
    using Common;
    using Common.Extensions;

    using Properties;

    public class InfiniteScreenNotifyIcon : DisposableBase
    {
        private NotifyIcon _notifyIcon;

        private readonly IApplicationVersionMonitor _applicationVersionMonitor;

        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler DoubleClick = (sender, args) => { };
        public event EventHandler OpenWindowMenuItemClick = (sender, args) => { };
        public event EventHandler CheckForUpdateMenuItemClick = (sender, args) => { };
        public event EventHandler QuitMenuItemClick = (sender, args) => { };

        public InfiniteScreenNotifyIcon(IApplicationVersionMonitor applicationVersionMonitor)
        {
            _applicationVersionMonitor = applicationVersionMonitor;
            _applicationVersionMonitor.NewDownloadableVersionAvailable += ApplicationVersionMonitorNewApplicationVersionFoundEventHandler;

            _notifyIcon = new NotifyIcon
            {
                Icon = Resources.ApplicationIcon,
                Visible = true,
                ContextMenu = new ContextMenu(),
                Text = Resources.ApplicationName
            };

            _notifyIcon.DoubleClick += DoubleClickEventHandler;
            _notifyIcon.BalloonTipClicked += BalloonTipClickedEventHandler;

            _notifyIcon.ContextMenu.MenuItems.Add(Resources.OpenMainWindow, OpenWindowMenuItemClickEventHandler);
            _notifyIcon.ContextMenu.MenuItems.Add(Resources.CheckForUpdate, CheckForUpdateMenuItemClickEventHandler);
            _notifyIcon.ContextMenu.MenuItems.Add(Resources.QuitApplication, QuitMenuItemClickEventHandler);
        }

        private void ApplicationVersionMonitorNewApplicationVersionFoundEventHandler(object sender, NewDownloadableVersionAvailableEventArgs newDownloadableVersionAvailableEventArgs)
        {
            // Milliseconds, passed to ShowBalloonTip and reused for the delay below.
            var timeout = 10000; // 10 seconds
            // The <VersionNumber> placeholder in the resource text is replaced by the version; a
            // version of 1.0.2 puts "1.0.2" in its place.
            _notifyIcon.ShowBalloonTip(timeout, Resources.ApplicationName,
                Resources.ClickToDownLoadNewVersion.Replace("<VersionNumber>", newDownloadableVersionAvailableEventArgs.DownloadableVersion.Version.ToString()),
                ToolTipIcon.Info);

            // After the same timeout, the icon is made visible again on a thread-pool thread; the
            // null check skips this once disposal has cleared the field.
            System.Threading.Tasks.Task.Delay(timeout).ContinueWith(task =>
            {
                if (_notifyIcon.IsNotNull())
                {
                    _notifyIcon.Visible = true;
                }
            });
        }

        private void DoubleClickEventHandler(object sender, EventArgs eventArgs)
        {
            DoubleClick(this, eventArgs);
        }

        private void BalloonTipClickedEventHandler(object sender, EventArgs eventArgs)
        {
            // Process.Start with a URL string lets the shell open it with its default handler,
            // such as the browser.
            Process.Start(_applicationVersionMonitor.LatestNotifiedDownloadableVersion.DownloadUrl.ToString());
        }

        private void OpenWindowMenuItemClickEventHandler(object sender, EventArgs eventArgs)
        {
            OpenWindowMenuItemClick(this, eventArgs);
        }

        private void CheckForUpdateMenuItemClickEventHandler(object sender, EventArgs eventArgs)
        {
            // The check starts before subscribers hear of the click.
            _applicationVersionMonitor.CheckForNewVersion();
            CheckForUpdateMenuItemClick(this, eventArgs);
        }

        private void QuitMenuItemClickEventHandler(object sender, EventArgs eventArgs)
        {
            QuitMenuItemClick(this, eventArgs);
        }

        protected override void DisposeManagedResources()
        {
            // Disposing the NotifyIcon removes it from the tray; clearing the field lets the
            // delayed task above see that it is gone.
            _notifyIcon.Dispose();
            _notifyIcon = null;
            base.DisposeManagedResources();
        }
    }
}
