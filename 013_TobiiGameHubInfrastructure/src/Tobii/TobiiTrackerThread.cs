/*
 * Runs the tracker polling loop on a LoopThread named "Tracker Thread" with a 10 ms interval,
 * passing it StartStopwatches and Update. Run starts the thread, and disposal stops and then
 * disposes it.
 */
using System;
using Tobii.GameHub.Core;
using Tobii.Gaming.Common.Net;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public class TobiiTrackerThread : DisposableBase, IRunAtStartup
    {
        private readonly LoopThread _thread;

        public TobiiTrackerThread(ITobiiTracker trackerController)
        {
            _thread = new LoopThread("Tracker Thread", TimeSpan.FromMilliseconds(10),
                trackerController.StartStopwatches, trackerController.Update);
        }

        public void Run()
        {
            _thread.Start();
        }

        protected override void DisposeManagedResources()
        {
            _thread.Stop();
            _thread.Dispose();
        }
    }
}
