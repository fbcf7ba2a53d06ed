using System;
using System.Threading;

namespace Tobii.Gaming.Common.Net
{
    /// <summary>
    /// This class inherits from the IDisposable interface and is meant to be used as a base for classes that 
    /// need to perform a user defined clean up operation when their parent is disposed. 
    /// For example, unmanaged assets. 
    /// </summary>
    public abstract class DisposableBase : System.IDisposable
    {
        /// <summary>
        /// This is an int rather than a bool because Interlocked works on int. 0 means live and 1
        /// means disposed.
        /// </summary>
        private int _isDisposed = 0;

        /// <summary>
        /// Guard property to prevent double disposal. Guard is thread safe yet lock free.
        /// </summary>
        public bool IsDisposed
        {
            // Reads true as soon as disposal starts, even before clean-up finishes.
            get { return _isDisposed == 1; }
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~DisposableBase()
        {
            // Passes false because other managed objects may already be finalized by now, so only
            // native clean-up runs.
            Dispose(false);
        }

        /// <summary>
        /// Overridable dispose function
        /// </summary>
        /// <remarks>
        /// This function is an implementation of the disposable pattern. It is the job of the implementing class to dispose of 
        /// managed and / or native resources.
        /// </remarks>
        /// <param name="isDisposingManagedResources">Dispose managed resources if true. Native resources are always disposed.</param>
        protected virtual void Dispose(bool isDisposingManagedResources)
        {
            // This will exit if object is already disposed and otherwise it will set _isDisposed to 1. Using atomic functions.
            if (Interlocked.CompareExchange(ref _isDisposed, 1, 0) == 1)
            {
                // The flag is set before any clean-up runs, so a second call from another thread
                // or from the finalizer returns here. If an override throws, clean-up is not
                // retried.
                return;
            }

            // Dispose managed resources
            if (isDisposingManagedResources)
            {
                DisposeManagedResources();
            }

            // Dispose native resources
            DisposeNativeResources();
        }

        /// <summary>
        /// Override to implement custom dispose logic.
        /// </summary>
        protected virtual void DisposeManagedResources()
        {
        }

        /// <summary>
        /// Override to implement custom dispose logic.
        /// </summary>
        protected virtual void DisposeNativeResources()
        {
        }

        /// <summary>
        /// Dispose() calls Dispose(true)
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public void Dispose()
        {
            Dispose(true);

            // Tell the GC that the finalizer does not need to be run on this object.
            GC.SuppressFinalize(this);
        }
    }
}
