/*
 * Polls a server for the newest released version of the application on the LoopedThread worker and
 * compares it with the version the application was built as. The constructor starts the loop at
 * once. Each pass, after the given interval, downloads an XML document and builds a
 * DownloadableVersion from its first version and url elements. The loop compares against
 * LatestNotifiedDownloadableVersion, so each newer release is announced once. CheckForNewVersion
 * runs the same download on the caller's thread.
 */
using System;
using System.Net;
using System.Xml.Linq;
using Tobii.Oem.Gaming.Common.Extensions;
using System.Linq;


namespace Tobii.Oem.Gaming.Common
{
    public abstract class ApplicationVersionMonitor : LoopedThread, IApplicationVersionMonitor
    {
        public event EventHandler<NewDownloadableVersionAvailableEventArgs> NewDownloadableVersionAvailable = (a, b) => { };
        public event EventHandler<EventArgs> NewDownloadableVersionNotAvailable = (a,b) => { };

        public Version CurrentVersion
        {
            get
            {
                return _currentVersion;
            }
        }

        public DownloadableVersion LatestNotifiedDownloadableVersion { get; private set; }

        public bool IsPaused
        {
            get
            {
                return IsThreadLoopPaused;
            }
        }

        private readonly Uri _uri;
        private readonly Version _currentVersion;

        protected ApplicationVersionMonitor(Uri uri, TimeSpan millisecondsBetweenUpdateChecks, Version currentVersion)
            : base(millisecondsBetweenUpdateChecks)
        {
            _uri = uri;
            _currentVersion = currentVersion;
            LatestNotifiedDownloadableVersion = new DownloadableVersion(_currentVersion);
            StartThread();
        }

        public void CheckForNewVersion()
        {
            // Unlike the loop, this lets download and parse exceptions reach the caller, and it
            // raises NewDownloadableVersionNotAvailable when the server version is not above
            // CurrentVersion.
            NotifyIfVersionIsNewer(GetLatestDownloadableVersion());
        }

        public void Pause()
        {
            PauseThreadLoop();
        }

        public void Resume()
        {
            ResumeThreadLoop();
        }

        protected override void ThreadLoopProcedure()
        {
            try
            {
                var latestDownloadableVersion = GetLatestDownloadableVersion();
                // LatestNotified is set only to versions above CurrentVersion, so a pass that gets
                // here always takes the available branch. For example, with current 1.2 and server
                // 1.3 the pass notifies and stores 1.3, and later passes stay silent until 1.4
                // appears; any exception is swallowed so the loop keeps polling.
                if (LatestNotifiedDownloadableVersion.Version < latestDownloadableVersion.Version)
                {
                    NotifyIfVersionIsNewer(latestDownloadableVersion);
                }
            }
            catch
            {
            }
        }

        private void NotifyIfVersionIsNewer(DownloadableVersion latestDownloadableVersion)
        {
            if (_currentVersion < latestDownloadableVersion.Version)
            {
                LatestNotifiedDownloadableVersion = latestDownloadableVersion;
                NewDownloadableVersionAvailable(this, new NewDownloadableVersionAvailableEventArgs(latestDownloadableVersion));
            }
            else
            {
                NewDownloadableVersionNotAvailable(this, new EventArgs());
            }
        }

        private DownloadableVersion GetLatestDownloadableVersion()
        {
            using (var webClient = new WebClient())
            {
     
                // The base URI's text and "versioninfo" are joined with no separator, as is the
                // url element below, so the base must end with its own slash.
                var result = XDocument.Parse(webClient.DownloadString(_uri + "versioninfo"));

                if (result.Root.IsNotNull())
                {
                    string versionString = result.Root.Descendants("version").First().Value;
                    string urlString = result.Root.Descendants("url").First().Value;
                    return new DownloadableVersion(Version.Parse(versionString), new Uri(_uri + urlString));
                }
                throw new ApplicationVersionMonitorException("Corrupt version file.");
            }
        }
    }
}
