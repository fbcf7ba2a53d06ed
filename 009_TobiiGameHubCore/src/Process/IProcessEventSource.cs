/*
 * Raises start and stop events carrying IProcessInfo, and answers by name whether a process runs,
 * optionally restricted to an install directory.
 */
using System;

namespace Tobii.GameHub.Core.Process
{
    public interface IProcessEventSource
    {
        event EventHandler<ProcessStartedEventArgs> ProcessStarted;

        event EventHandler<ProcessStoppedEventArgs> ProcessStopped;

        bool IsProcessRunning(string processName, string installDir);

        bool IsProcessRunning(string processName);

        IProcessInfo GetProcessInfo(string processName);
    }
}
