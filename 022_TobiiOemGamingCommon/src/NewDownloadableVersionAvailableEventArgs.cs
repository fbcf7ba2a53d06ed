/*
 * Carries the newer DownloadableVersion to subscribers of ApplicationVersionMonitor's
 * NewDownloadableVersionAvailable.
 */
using System;

namespace Tobii.Oem.Gaming.Common
{
    public class NewDownloadableVersionAvailableEventArgs : EventArgs
    {
        public DownloadableVersion DownloadableVersion { get; private set; }

        public NewDownloadableVersionAvailableEventArgs(DownloadableVersion downloadableVersion)
        {
            DownloadableVersion = downloadableVersion;
        }
    }
}
