using SharpDX.DirectInput;
using Tobii.GameHub.Infrastructure.Input.Notification;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Infrastructure.Input
{
    /// <summary>
    /// Base of the DirectInput devices: Refresh polls the device only while it is acquired.
    /// </summary>
    public abstract class DirectInputDevice : DisposableBase, IRefreshableDevice
    {
        /// <summary>
        /// Volatile so a change made by EnableRefresh or DisableRefresh on one thread is seen by
        /// the thread that calls Refresh.
        /// </summary>
        private volatile bool _isReadyForRefresh;

        protected DirectInputDevice(DirectInput directInput, IEventNotificationAggregator notifications, ILogger logger)
        {
            DirectInput = directInput;
            Notifications = notifications;
            Logger = logger;
        }

        protected DirectInput DirectInput { get; }
        protected IEventNotificationAggregator Notifications { get; }
        protected ILogger Logger { get; }

        /// <summary>
        /// Starts disabled; until EnableRefresh is called, Refresh never reaches RefreshState.
        /// </summary>
        public void Refresh()
        {
            if (_isReadyForRefresh)
            {
                RefreshState();
            }
        }

        protected void EnableRefresh()
        {
            _isReadyForRefresh = true;
        }

        protected void DisableRefresh()
        {
            _isReadyForRefresh = false;
        }

        protected abstract void RefreshState();
    }
}
