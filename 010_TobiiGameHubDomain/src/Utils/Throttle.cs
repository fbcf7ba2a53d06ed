/*
 * Debounces calls: each Invoke cancels any pending wait and starts a new Delay, and ThrottleAction
 * runs once the delay passes with no further call. With the default 1000 ms, calls at 0, 400 and
 * 900 ms give one action near 1900 ms.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Tobii.GameHub.Domain.Utils
{
    public class Throttle : IThrottle
    {
        private Task _runner;
        private CancellationTokenSource _cts = new CancellationTokenSource();
        public TimeSpan Delay { get; set; } = TimeSpan.FromMilliseconds(1000);
        public Action ThrottleAction { get; set; } = () => { };

        public void Invoke()
        {
            // We only have to continue checking if it already not has run before
            if (_runner == null || _runner.IsCompleted)
            {
                _cts = new CancellationTokenSource();
                // OnlyOnRanToCompletion makes a cancelled delay skip the action. ThrottleAction is
                // read when the continuation runs, so a change made before then still takes
                // effect.
                _runner = Task.Delay(Delay, _cts.Token).ContinueWith(
                    t =>
                    {
                        ThrottleAction.Invoke();
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            else
            {
                // Key activity, start waiting again.
                _cts.Cancel();
                _runner = null;
                Invoke();
            }
        }
    }
}
