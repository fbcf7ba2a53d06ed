/*
 * Holds a named state object and saves or reloads it through an IPersister, using the state's Name
 * as the storage key.
 */
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.Gaming.Common.Net
{
    public class StatePersister<T> : IStatePersister<T> where T : INameable
    {
        private readonly IPersister _persister;

        public StatePersister(T state, IPersister persister)
        {
            State = state;
            _persister = persister;
        }

        public T State { get; private set; }

        public void Save()
        {
            _persister.Save(State, State.Name);
        }

        public void Load()
        {
            // The key comes from the current state, so that state and its Name must be set before
            // Load.
            var state = _persister.Load<T>(State.Name);
            // A null result from the persister keeps the existing state.
            if (state.IsNotNull())
            {
                State = state;
            }
        }
    }
}
