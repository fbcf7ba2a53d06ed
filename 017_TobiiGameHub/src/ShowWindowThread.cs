/*
 * Waits on a background loop thread for the show-application event, and each reaction asks the UI
 * to open the main window by publishing an OpenMainWindowMessage with false. Run and Start both
 * start the loop, but only Start and Stop record timestamps. Disposing releases the thread.
 */
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.IpcEvents;
using Tobii.Gaming.Common.Net.Abstractions;
using System;
using Caliburn.Micro;
using Tobii.GameHub.Core;
using Tobii.GameHub.Messages;

namespace Tobii.GameHub
{
    public class ShowWindowThread : DisposableBase, IRunAtStartup
    {
        private readonly LoopThread _thread;

        public ShowWindowThread(ShowApplicationEvent showApplicationEvent, ILogger logger, IEventAggregator eventAggregator)
        {
            var reaction = new EventReaction(showApplicationEvent, () =>
            {
                // PublishOnUIThread hands the message to the UI thread, because WPF windows may
                // only be touched from their dispatcher thread.
                eventAggregator.PublishOnUIThread(new OpenMainWindowMessage(false));
            });

            // Each loop iteration calls reaction.React, which was built above to run the publish
            // callback for the event.
            _thread = new LoopThread("ShowWindowThread", TimeSpan.Zero, reaction.React, logger);
        }

        public DateTime? TimeOfStart { get; private set; }

        public DateTime? TimeOfStop { get; private set; }

        public void Run()
        {
            _thread.Start();
        }

        public void Start()
        {
            TimeOfStart = DateTime.Now;
            _thread.Start();
        }

        public void Stop()
        {
            TimeOfStop = DateTime.Now;
            _thread.Stop();
        }

        protected override void DisposeManagedResources()
        {
            _thread.Dispose();
        }
    }
}
