/*
 * Tracks which supported applications are running and which one is current, raising
 * RunningApplicationChanged; callers add and remove running applications explicitly.
 */
using System;
using System.Collections.Generic;

namespace Tobii.GameHub.Domain.Interfaces
{
    public interface IApplicationActivationTracker
    {
        event EventHandler<RunningApplicationChangedEventArgs> RunningApplicationChanged;
        IEnumerable<ISupportedApplication> RunningApplications { get; }
        ISupportedApplication CurrentApplication { get; }
        void AddRunningApplication(ISupportedApplication application);
        void RemoveRunningApplication(ISupportedApplication application);
    }
}
