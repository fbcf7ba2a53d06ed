using System;
using System.Threading;
using Tobii.Gaming.Common.Net.Extensions;

namespace Tobii.Gaming.Common.Net
{
    /// <summary>
    /// Runs ThreadLoopProcedure over and over on its own thread and waits _loopInterval between
    /// runs. A zero interval means no wait. Pausing blocks the loop before the next run, not during
    /// one.
    /// </summary>
    public abstract class LoopedThread : DisposableBase
    {
        public event EventHandler ThreadStarted;
        public event EventHandler ThreadStopped;
        public event EventHandler ThreadLoopPaused;
        public event EventHandler ThreadLoopResumed;

        private readonly ManualResetEventSlim _stopThread = new ManualResetEventSlim(false);
        private readonly ManualResetEventSlim _runThreadLoop = new ManualResetEventSlim(true);

        protected bool IsThreadLoopPaused
        {
            get { return !_runThreadLoop.IsSet; }
        }

        protected bool IsThreadAlive
        {
            get { return _thread.IsNotNull() && _thread.IsAlive; }
        }

        private readonly TimeSpan _loopInterval;
        private Thread _thread;

        protected LoopedThread() : this(TimeSpan.Zero)
        {
        }

        protected LoopedThread(TimeSpan loopInterval)
        {
            _loopInterval = loopInterval;
        }

        protected void StartThread()
        {
            if (_thread != null && _thread.IsAlive == true)
                return;

            // Clears any earlier pause so that a restarted thread begins running at once.
            _runThreadLoop.Set();

            _thread = new Thread(ThreadLoop) { Name = GetType().Name + " Thread" };
            _thread.Start();
                    
            OnThreadStarted();
        }

        protected void StopThread()
        {
            if (_thread == null || _thread.IsAlive != true)
                return;

            _stopThread.Set();
            // Releases a paused loop so it can reach the stop check. Without this, Join would
            // block forever.
            _runThreadLoop.Set();
            _thread.Join();
            // Reset after Join so that a later StartThread does not leave again after one run.
            _stopThread.Reset();

            OnThreadStopped();
        }

        protected void PauseThreadLoop()
        {
            _runThreadLoop.Reset();
            OnThreadPaused();
        }

        protected void ResumeThreadLoop()
        {
            _runThreadLoop.Set();
            OnThreadResumed();
        }

        /// <summary>
        /// When calling base class, make sure to call base at the beginning of derived class method (in derived class event handlers).
        /// </summary>
        protected virtual void OnThreadStarted()
        {
            if (this.ThreadStarted != null)
                this.ThreadStarted(this, EventArgs.Empty);

        }

        /// <summary>
        /// When calling base class, make sure to call base at the beginning of derived class method (in derived class event handlers).
        /// </summary>
        protected virtual void OnThreadStopped()
        {
            if (this.ThreadStopped != null)
                this.ThreadStopped(this, EventArgs.Empty);
        }

        /// <summary>
        /// When calling base class, make sure to call base at the beginning of derived class method (in derived class event handlers).
        /// </summary>
        protected virtual void OnThreadPaused()
        {
            if (this.ThreadLoopPaused != null)
                this.ThreadLoopPaused(this, EventArgs.Empty);
        }

        /// <summary>
        /// When calling base class, make sure to call base at the beginning of derived class method (in derived class event handlers).
        /// </summary>
        protected virtual void OnThreadResumed()
        {
            if (this.ThreadLoopResumed != null)
                this.ThreadLoopResumed(this, EventArgs.Empty);
        }

        protected abstract void ThreadLoopProcedure();

        private void ThreadLoop(object state)
        {
            do
            {
                // The pause blocks here. A procedure already running always finishes first.
                _runThreadLoop.Wait();

                ThreadLoopProcedure();
            } while (_stopThread.Wait((int)_loopInterval.TotalMilliseconds) == false);
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            StopThread();
            _stopThread.Dispose();
            _runThreadLoop.Dispose();
        }
    }
}
