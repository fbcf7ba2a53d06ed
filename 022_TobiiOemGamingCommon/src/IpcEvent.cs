/*
 * Waits on a named, system-wide auto-reset event and raises SignalReceived on its worker thread
 * each time any process that opens the same name sets it.
 */
using System;
using System.Threading;
using Tobii.Oem.Gaming.Common.Extensions;

namespace Tobii.Oem.Gaming.Common
{
    public class IpcEvent : LoopedThread
    {
        private readonly EventWaitHandle _eventWaitHandle;

        public event EventHandler SignalReceived = (a, b) => { };

        public IpcEvent(string eventMessage)
        {
            _eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventMessage);
            StartThread();
        }

        public void Signal()
        {
            _eventWaitHandle.Set();
        }

        protected override void ThreadLoopProcedure()
        {
            // The bounded wait lets StopThread's flag be checked between passes, because the base
            // interval is zero. Several Sets before one wait count as a single signal.
            const int timeout = 50; // ms
            // alerted is true if the signal has been triggered, false on timeout
            var alerted = _eventWaitHandle.WaitOne(timeout);

            // emit signal?
            if (alerted)
            {
                OnSignalReceived(new EventArgs());
            }
        }

        protected override void DisposeManagedResources()
        {
            // Base disposal stops and joins the loop first, so the handle is not disposed while
            // the worker may still wait on it.
            base.DisposeManagedResources();
            
            if (_eventWaitHandle.IsNotNull())
                _eventWaitHandle.Dispose();
        }

        protected virtual void OnSignalReceived(EventArgs eventArgs)
        {
            SignalReceived(this, eventArgs);
        }
    }
}
