/*
 * Tracks which supported applications are running, in the order they were first added, and
 * announces changes. Adds and removes happen under a lock, duplicates are ignored, and the event
 * is raised after the lock is released and only when the list actually changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.GameHub.Domain.Interfaces;

namespace Tobii.GameHub.Domain.Utils
{
    public class ApplicationActivationTracker : IApplicationActivationTracker
    {
        List<ISupportedApplication> _runningApplications = new List<ISupportedApplication>();
        object _runningApplicationsLock = new object();

        public event EventHandler<RunningApplicationChangedEventArgs> RunningApplicationChanged;
        public IEnumerable<ISupportedApplication> RunningApplications => _runningApplications;
        /// <summary>
        /// The earliest-added application still in the list. For example, after adding A then B,
        /// both events carry A; removing A then reports B, and removing the last one reports null.
        /// </summary>
        public ISupportedApplication CurrentApplication => _runningApplications.FirstOrDefault();

        public void AddRunningApplication(ISupportedApplication application)
        {
            var added = false;

            lock (_runningApplicationsLock)
            {
                if (!_runningApplications.Contains(application))
                {
                    _runningApplications.Add(application);
                    added = true;
                }
            }

            if (added)
            {
                RunningApplicationChanged?.Invoke(this,
                    new RunningApplicationChangedEventArgs(CurrentApplication));
            }
        }

        public void RemoveRunningApplication(ISupportedApplication application)
        {
            var removed = false;

            lock (_runningApplicationsLock)
            {
                removed = _runningApplications.Remove(application);
            }

            if (removed)
            {
                RunningApplicationChanged?.Invoke(this, new RunningApplicationChangedEventArgs(CurrentApplication));
            }
        }
    }
}
