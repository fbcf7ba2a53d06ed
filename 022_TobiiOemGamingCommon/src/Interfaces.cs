using System;

namespace Tobii.Oem.Gaming.Common
{
    public interface IUIPauser
    {
        event EventHandler PauseRequested;
        event EventHandler ResumeRequested;

        bool UIBlockingIsActive { get; }

        void PauseAllUI();

        void ResumeAllUI();
    }

    public interface IApplicationVersionMonitor
    {
        event EventHandler<NewDownloadableVersionAvailableEventArgs> NewDownloadableVersionAvailable;
        /// <summary>
        /// Plain EventArgs: handlers get no version here, only the signal.
        /// </summary>
        event EventHandler<EventArgs> NewDownloadableVersionNotAvailable;

        Version CurrentVersion { get; }

        DownloadableVersion LatestNotifiedDownloadableVersion { get; }

        void CheckForNewVersion();

        void Pause();

        void Resume();
    }
}
