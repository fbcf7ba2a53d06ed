using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.Process;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.GameHub.Infrastructure.Process
{
    /// <summary>
    /// Polls the running processes every 100 ms and raises ProcessStarted and ProcessStopped for the differences.
    /// </summary>
    public sealed class ProcessMonitor : DisposableBase, IProcessEventSource, IRunAtStartup
    {
        /// <summary>
        /// Empty default handlers, so raising needs no null check.
        /// </summary>
        public event EventHandler<ProcessStartedEventArgs> ProcessStarted = (a, b) => { };
        public event EventHandler<ProcessStoppedEventArgs> ProcessStopped = (a, b) => { };

        /// <summary>
        /// Guards _runningProcesses, which the loop thread writes and callers read.
        /// </summary>
        private readonly object _processListLock = new object();
        private readonly HashSet<ProcessInfo> _runningProcesses = new HashSet<ProcessInfo>();
        private readonly LoopThread _thread;

        public ProcessMonitor()
        {
            // Polled every 100 ms, so a process that starts and exits within one interval may
            // raise no event.
            _thread = new LoopThread("Process Monitor", TimeSpan.FromMilliseconds(100), ThreadLoopProcedure);
        }

        public void Run()
        {
            _thread.Start();
        }

        public bool IsProcessRunning(string processName)
        {
            return RunningProcesses().Any(p => p.Name.Equals(processName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The process must also run from the install folder (or below it).
        /// </summary>
        public bool IsProcessRunning(string processName, string installDir)
        {
            // Trailing separator stops prefix matches on sibling folders: C:\Games\Foo matches
            // C:\Games\Foo\a.exe but not C:\Games\FooBar\a.exe.
            var folder = Path.GetFullPath(installDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // A process with no known full path never matches here.
            return RunningProcesses().Any(p => p.Name.Equals(processName, StringComparison.OrdinalIgnoreCase) &&
                                                p.FullPath.IsNotNullAndNotEmpty() &&
                                                p.FullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase));
        }

        public IProcessInfo GetProcessInfo(string processName)
        {
            return RunningProcesses().FirstOrDefault(p => p.Name.Equals(processName, StringComparison.OrdinalIgnoreCase));
        }

        protected override void DisposeManagedResources()
        {
            _thread.Stop();
            _thread.Dispose();
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Copies under the lock, so callers enumerate the copy without holding the lock.
        /// </summary>
        private ProcessInfo[] RunningProcesses()
        {
            lock (_processListLock)
            {
                return _runningProcesses.ToArray();
            }
        }

        private void ThreadLoopProcedure()
        {
            // Id plus name identify a process, so a reused id with a new name counts as a stop and
            // a start; nameless processes are ignored.
            var currentlyRunning = new HashSet<(int Id, string Name)>(System.Diagnostics.Process.GetProcesses()
                .Select(p => (p.Id, p.ProcessName))
                .Where(p => p.ProcessName.IsNotNullAndNotEmpty()));
            var known = RunningProcesses();

            var newProcesses = currentlyRunning.Where(p => !known.Any(k => k.Id == p.Id && k.Name == p.Name))
                .Select(p => new ProcessInfo(p.Id, p.Name)).ToList();
            var closedProcesses = known.Where(k => !currentlyRunning.Contains((k.Id, k.Name))).ToList();

            // The set is updated before the events, so a handler that asks IsProcessRunning sees the new state.
            lock (_processListLock)
            {
                _runningProcesses.UnionWith(newProcesses);
                _runningProcesses.ExceptWith(closedProcesses);
            }

            // Raised on the monitor thread, outside the lock, so a handler can call back into this
            // class.
            foreach (var started in newProcesses)
            {
                ProcessStarted(this, new ProcessStartedEventArgs(started));
            }

            foreach (var closed in closedProcesses)
            {
                ProcessStopped(this, new ProcessStoppedEventArgs(closed));
            }
        }
    }
}
