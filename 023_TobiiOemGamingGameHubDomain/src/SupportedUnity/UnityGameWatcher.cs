/*
 * Asks UnityGamePluginInvoker for a launcher attempt on every process start the event source
 * reports. The subscription begins when Start is called and ends on Dispose. The handler calls the
 * invoker synchronously, so it runs on the thread raising ProcessStarted and blocks it while the
 * invoker waits for the game window.
 */
using System;
using Autofac;
using Tobii.Oem.Gaming.Common;

namespace Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity
{
    /// <summary>
    /// Class required for injection. Uses autofac's IStartable.Start as means to trigger startup of game event source. 
    /// </summary>
    public sealed class UnityGameWatcher : IStartable, IDisposable
    {
        private readonly UnityGamePluginInvoker _invoker;
        private readonly IProcessEventSource _processEventSource;

        public UnityGameWatcher(IProcessEventSource processEventSource, UnityGamePluginInvoker invoker)
        {
            _invoker = invoker;

            _processEventSource = processEventSource;
        }

        public void Start()
        {
            _processEventSource.ProcessStarted += ProcessEventSourceOnProcessStarted;
        }

        public void Dispose()
        {
            _processEventSource.ProcessStarted -= ProcessEventSourceOnProcessStarted;
        }

        private void ProcessEventSourceOnProcessStarted(object sender, ProcessStartedEventArgs args)
        {
            _invoker.InvokeLauncherFor(args.ProcessInfo);
        }
    }
}
