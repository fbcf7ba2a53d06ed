/*
 * A process event source whose Start does nothing and which reports any queried process as
 * running.
 */
using Tobii.Oem.Gaming.Common;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers.Stubs
{
    internal class ProcessEventSourceForTest : IProcessEventSource
    {
        public void Start()
        {
        }

        public bool IsProcessRunning(string processName)
        {
            return true;
        }

        /// <summary>
        /// Both events start with an empty delegate, so raising them never needs a null check.
        /// </summary>
        public event System.EventHandler<ProcessStartedEventArgs> ProcessStarted = delegate { };
        public event System.EventHandler<ProcessClosedEventArgs> ProcessClosed = delegate { };
    }
}
