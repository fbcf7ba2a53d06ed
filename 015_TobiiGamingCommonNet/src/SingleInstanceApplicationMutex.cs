/*
 * Creates a named mutex that the caller requests to own and reports whether this call created it,
 * which lets a process detect an instance already running. Disposing the object disposes the
 * mutex.
 */
using System;
using System.Threading;
using Tobii.Gaming.Common.Net.IpcEvents;

namespace Tobii.Gaming.Common.Net
{
    public class SingleInstanceApplicationMutex : DisposableBase
    {
        private readonly bool _isFirstInstance;
        private readonly Mutex _mutex;

        public SingleInstanceApplicationMutex(Guid guid) : this(guid.ToString())
        {
        }

        public SingleInstanceApplicationMutex(string applicationMutexGuid)
        {
            // When a mutex with this name already exists, _isFirstInstance is false and initial
            // ownership is not granted.
            _mutex = new Mutex(true, applicationMutexGuid, out _isFirstInstance);
        }

        public bool IsFirstInstance => _isFirstInstance;

        protected override void DisposeManagedResources()
        {
            _mutex.Dispose();
            base.DisposeManagedResources();
        }
    }
}
