/*
 * Subscribes itself to the given event aggregator when constructed, then appends every message of
 * type T it handles to Messages in arrival order.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    class ListenForMessages<T> : IHandle<T>
    {
        public IList<T> Messages { get; } = new List<T>();
        public ListenForMessages(IEventAggregator eventAggregator)
        {
            eventAggregator.Subscribe(this);
        }

        public void Handle(T message)
        {
            Messages.Add(message);
        }
    }
}
