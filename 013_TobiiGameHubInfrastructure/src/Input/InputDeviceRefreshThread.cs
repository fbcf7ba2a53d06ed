/*
 * Runs one LoopThread, created with a 20 ms interval, whose procedure calls Refresh on each
 * registered device in turn. Run starts the thread, Stop stops it and disposal disposes it.
 */
using System;
using System.Collections.Generic;
using Tobii.GameHub.Core;
using Tobii.Gaming.Common.Net;

namespace Tobii.GameHub.Infrastructure.Input
{
    public class InputDeviceRefreshThread : DisposableBase, IRunAtStartup
    {
        private static readonly TimeSpan ThreadLoopInterval = TimeSpan.FromMilliseconds(20);
        private readonly LoopThread _thread;
        private readonly IEnumerable<IRefreshableDevice> _inputDevices;

        public InputDeviceRefreshThread(IEnumerable<IRefreshableDevice> inputDevices)
        {
            _thread = new LoopThread("Input Device Refresh", ThreadLoopInterval, ThreadLoopProcedure);
            _inputDevices = inputDevices;
        }

        public void Stop()
        {
            _thread.Stop();
        }

        private void ThreadLoopProcedure()
        {
            // Devices are refreshed one after another on this single thread, so a slow Refresh
            // delays the ones after it. The sequence is enumerated again on every pass.
            foreach (var device in _inputDevices)
            {
                device.Refresh();
            }
        }
        
        protected override void DisposeManagedResources()
        {
            _thread.Dispose();
        }

        public void Run()
        {
            _thread.Start();
        }
    }
}
