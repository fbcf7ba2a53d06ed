/*
 * Implements IDispatcher over a Dispatcher supplied at construction, so callers can target that
 * dispatcher's thread rather than the application's; each call is forwarded unchanged.
 */
using System;
using System.Windows.Threading;

namespace Tobii.GameHub
{
    public class GameHubDispatcher : IDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public GameHubDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Posts the call asynchronously and returns before the method runs.
        /// </summary>
        public void BeginInvoke(Action method, params object[] args)
        {
            _dispatcher.BeginInvoke(method, args);
        }

        /// <summary>
        /// Blocks the caller until the method has run on the dispatcher's thread.
        /// </summary>
        public void Invoke(Action method)
        {
            _dispatcher.Invoke(method);
        }

        public void Invoke(Action method, params object[] args)
        {
            _dispatcher.Invoke(method, args);
        }
    }
}
