/*
 * Tells whether this is the first running copy by creating a named system mutex and asking for
 * initial ownership.
 */
using System.Diagnostics;
using System.Threading;

namespace Tobii.Oem.Gaming.Common
{
    public class SingleInstanceApplicationMutex : DisposableBase
    {
        private readonly Mutex _mutex;
        private readonly bool _isFirstInstance;

        public SingleInstanceApplicationMutex() : this(Process.GetCurrentProcess().ProcessName)
        {
        }

        public SingleInstanceApplicationMutex(string applicationMutexGuid)
        {
            // createdNew is true only when this call made the mutex. The default name is the
            // process name.
            _mutex = new Mutex(initiallyOwned: true, name: applicationMutexGuid, createdNew: out _isFirstInstance);
        }

        public bool IsFirstInstance
        {
            get { return _isFirstInstance; }
        }

        protected override void DisposeManagedResources()
        {
            _mutex.Dispose();
            base.DisposeManagedResources();
        }
    }
}
