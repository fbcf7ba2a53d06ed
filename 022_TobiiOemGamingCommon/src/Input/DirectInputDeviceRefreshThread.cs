/*
 * Runs a looped background thread that calls Refresh on every given device once per 20 ms pass.
 */
using System;
using System.Collections.Generic;

namespace Tobii.Oem.Gaming.Common.Input {
    public class DirectInputDeviceRefreshThread : LoopedThread {
        private const int ThreadLoopIntervalInMilliseconds = 20;
        /// <summary>
        /// Enumerated again on every loop pass.
        /// </summary>
        private readonly IEnumerable<IDirectInputDevice> _directInputDevices;

        public DirectInputDeviceRefreshThread(IEnumerable<IDirectInputDevice> directInputDevices) : base(TimeSpan.FromMilliseconds(ThreadLoopIntervalInMilliseconds)) {
            _directInputDevices = directInputDevices;
        }

        public void Start() {
            StartThread();
        }

        public void Stop() {
            StopThread();
        }

        /// <summary>
        /// Each device decides for itself whether to poll, because Refresh does nothing on a device
        /// whose refresh is disabled.
        /// </summary>
        protected override void ThreadLoopProcedure() {
            foreach (var device in _directInputDevices) {
                device.Refresh();
            }
        }
    }
}
