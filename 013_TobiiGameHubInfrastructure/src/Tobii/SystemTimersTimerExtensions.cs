/*
 * Restarts a System.Timers.Timer by stopping and then starting it, so its interval counts again
 * from the beginning.
 */
using System.Timers;

namespace Tobii.GameHub.Infrastructure.Tobii
{
    public static class SystemTimersTimerExtensions
    {
        public static void Restart(this Timer timer)
        {
            timer.Stop();
            timer.Start();
        }
    }
}
