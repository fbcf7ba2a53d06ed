using System;
using System.Threading;
using Tobii.Oem.Gaming.VJoyAdapter;

namespace Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection
{
    public class VJoyDriverInstallationDetectionEventArgs : EventArgs
    {
        public VJoyDriverInstallationDetectionEventArgs(bool isInstalled)
        {
            IsInstalled = isInstalled;
        }

        public bool IsInstalled { get; }
    }

    public interface IVJoyDriverInstallationDetector
    {
        event EventHandler<VJoyDriverInstallationDetectionEventArgs> Detected;

        bool IsInstalled { get; }
    }

    /// <summary>
    /// Asks the vJoy driver whether it is enabled; while it is not, checks again every five
    /// seconds and raises Detected once it is.
    /// </summary>
    public class VJoyDriverInstallationDetector : DisposableBase, IVJoyDriverInstallationDetector
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(5);
        private readonly Timer _timer;

        public VJoyDriverInstallationDetector()
        {
            // The first poll comes one interval after construction, not at once. Callers who need
            // the current state read IsInstalled.
            _timer = new Timer(Poll, null, PollInterval, PollInterval);
        }

        public event EventHandler<VJoyDriverInstallationDetectionEventArgs> Detected;

        /// <summary>
        /// Asks the driver on every read; nothing is cached.
        /// </summary>
        public bool IsInstalled => VJoyInterfaceWrap.VJoyEnabled();

        private void Poll(object state)
        {
            if (IsInstalled)
            {
                // Stopping the timer before raising the event keeps later ticks from raising
                // Detected again. A tick already running on another pool thread can still raise
                // it.
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                Detected?.Invoke(this, new VJoyDriverInstallationDetectionEventArgs(true));
            }
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            // After disposal no further polls run, so Detected never fires if the driver was not
            // found before.
            _timer.Dispose();
        }
    }
}
