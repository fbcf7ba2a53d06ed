/*
 * Payload for ProcessStopped, holding the stopped process's info, set only by the constructor.
 */
using System;

namespace Tobii.GameHub.Core.Process
{
    public class ProcessStoppedEventArgs : EventArgs
    {
        public IProcessInfo ProcessInfo { get; private set; }

        public ProcessStoppedEventArgs(IProcessInfo processInfo)
        {
            ProcessInfo = processInfo;
        }
    }
}
