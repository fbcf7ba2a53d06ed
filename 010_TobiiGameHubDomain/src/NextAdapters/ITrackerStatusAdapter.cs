/*
 * Exposes the current tracker status and raises events when the status or the capability changes.
 */
using System;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.NextAdapters
{
    public interface ITrackerStatusAdapter
    {
        TrackerStatus TrackerStatus { get; }

        event Action<TrackerStatus> TrackerStatusChanged;
        event Action<TrackerCapability> TrackerCapabilityChanged;
    }
}
