/*
 * Payload for ProcessStarted, holding the started process's info, set only by the constructor.
 */
using System;

namespace Tobii.GameHub.Core.Process
{
    public class ProcessStartedEventArgs : EventArgs
    {
        public IProcessInfo ProcessInfo { get; private set; }

        public ProcessStartedEventArgs(IProcessInfo processInfo)
        {
            ProcessInfo = processInfo;
        }
    }
}
