using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Tobii.Oem.Gaming.Common.Extensions;

namespace Tobii.Oem.Gaming.Common
{
    /// <summary>
    /// Polls the process list every 100 ms and raises ProcessStarted or ProcessClosed for each
    /// difference from the previous poll. A process is identified by its ProcessInfo, built from id
    /// and name.
    /// </summary>
    public sealed class ProcessMonitor : LoopedThread, IProcessEventSource
    {
        public event EventHandler<ProcessStartedEventArgs> ProcessStarted = (a, b) => { };
        public event EventHandler<ProcessClosedEventArgs> ProcessClosed = (a, b) => { };

        private readonly object _processListLock = new object();
        private readonly HashSet<ProcessInfo> _runningProcesses;
        private HashSet<string> _runningProcessNameCache;

        public ProcessMonitor() : base(TimeSpan.FromMilliseconds(100))
        {
            _runningProcesses = new HashSet<ProcessInfo>();
        }

        public void Start()
        {
            StartThread();
        }

        /// <summary>
        /// Matches the name case-insensitively against a snapshot taken under the lock, so the poll
        /// can change the set while this runs.
        /// </summary>
        public bool IsProcessRunning(string processName)
        {
            ProcessInfo[] runningProcessesCopy;
            lock (_processListLock)
            {
                runningProcessesCopy = _runningProcesses.ToArray();
            }

            return runningProcessesCopy.Any(process => process.Name.Equals(processName, StringComparison.OrdinalIgnoreCase));
        }

        protected override void ThreadLoopProcedure()
        {
            // Get currently running processes
            var currentlyRunningProcesses = Process.GetProcesses()
                .Select(process => new ProcessInfo(process.Id, GetNameOrNull(process)))
                .Where(process => process.Name.IsNotNullAndNotEmpty())
                .ToSet();

            // Find new processes (process that exists now but did not before)
            var newProcesses = currentlyRunningProcesses.Except(_runningProcesses).ToSet();
            // Events are raised on the monitor thread before the set is updated. A handler that
            // calls IsProcessRunning on that thread still sees the previous set.
            newProcesses.ForEach(OnProcessStarted);

            // Find closed processes (process that did exist, but now doesn't)
            var closedProcesses = _runningProcesses.Except(currentlyRunningProcesses).ToSet();
            closedProcesses.ForEach(OnProcessClosed);

            // Update list of running processes
            lock (_processListLock)
            {
                // Only this step holds the lock. The differences above read _runningProcesses
                // without it, which works only because this thread is the only writer.
                _runningProcesses.UnionWith(newProcesses);
                _runningProcesses.ExceptWith(closedProcesses);
            }

            // Update running process name cache
            _runningProcessNameCache = new HashSet<string>(_runningProcesses.Select(p => p.Name));
        }

        /// <summary>
        /// A process that exits between the listing and the name read has no name any more; it is
        /// left out instead of ending the monitor thread.
        /// </summary>
        private static string GetNameOrNull(Process process)
        {
            try
            {
                return process.ProcessName;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private void OnProcessStarted(ProcessInfo startedProcessInfo)
        {
            ProcessStarted(this, new ProcessStartedEventArgs(startedProcessInfo));
        }

        private void OnProcessClosed(ProcessInfo closedProcessInfo)
        {
            ProcessClosed(this, new ProcessClosedEventArgs(closedProcessInfo));
        }
    }
}
