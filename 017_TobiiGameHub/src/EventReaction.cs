using System;
using System.Threading;

namespace Tobii.GameHub
{
    /// <summary>
    /// One pass of a loop that waits for a signal: React waits a short while on the handle and runs
    /// the reaction when it was signalled, so the loop around it can still stop.
    /// </summary>
    public class EventReaction
    {
        private static readonly TimeSpan WaitTimeout = TimeSpan.FromMilliseconds(500);
        private readonly WaitHandle _waitHandle;
        private readonly Action _reaction;

        public EventReaction(WaitHandle waitHandle, Action reaction)
        {
            _waitHandle = waitHandle;
            _reaction = reaction;
        }

        public void React()
        {
            if (_waitHandle.WaitOne(WaitTimeout))
            {
                _reaction();
            }
        }
    }
}
