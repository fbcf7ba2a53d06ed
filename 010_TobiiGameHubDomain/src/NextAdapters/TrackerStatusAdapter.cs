/*
 * Mirrors the TrackerStatus part of an application state stream into a property and two events.
 * The subscription made in the constructor drops repeated statuses and updates the property first,
 * so handlers read the new value. It then raises TrackerStatusChanged, and raises
 * TrackerCapabilityChanged only when the capability differs from the previous status. Dispose ends
 * the subscription.
 */
using System;
using System.Reactive.Linq;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.NextAdapters
{
    public class TrackerStatusAdapter : ITrackerStatusAdapter
    {
        private readonly IDisposable _subscription;

        public TrackerStatusAdapter(IStateSubject<State> stateSubject)
        {
            // Because this is the starting value, a first state that already reports
            // NoTrackerConnected raises no event.
            TrackerStatus = Tobii.GameHub.Next.Core.Model.TrackerStatus.NoTrackerConnected;

            _subscription = stateSubject.States
                .Select(s => s.TrackerStatus)
                .DistinctUntilChanged()
                .Subscribe(status =>
                {
                    var changed = status != TrackerStatus;
                    var capabilityChanged = changed && status.Capability != TrackerStatus.Capability;
                    TrackerStatus = status;
                    if (changed) TrackerStatusChanged?.Invoke(status);
                    if (capabilityChanged) TrackerCapabilityChanged?.Invoke(status.Capability);
                });
        }
        public Next.Core.Model.TrackerStatus TrackerStatus { get; private set; }
        public event Action<Next.Core.Model.TrackerStatus> TrackerStatusChanged;
        public event Action<TrackerCapability> TrackerCapabilityChanged;
        public void Dispose()
        {
            _subscription.Dispose();
        }
    }
}
