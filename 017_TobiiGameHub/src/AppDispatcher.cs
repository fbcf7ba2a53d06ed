/*
 * Implements IDispatcher by forwarding each call to the current WPF application's dispatcher, so
 * callers can run work on the UI thread.
 */
using System;
using System.Windows;

namespace Tobii.GameHub
{
    public class AppDispatcher : IDispatcher
    {
        /// <summary>
        /// Queues the call and returns at once; the method runs later on the UI thread.
        /// </summary>
        public void BeginInvoke(Action method, params object[] args)
        {
            Application.Current.Dispatcher.BeginInvoke(method, args);
        }

        public void Invoke(Action method)
        {
            Application.Current.Dispatcher.Invoke(method);
        }

        public void Invoke(Action method, params object[] args)
        {
            Application.Current.Dispatcher.Invoke(method, args);
        }
    }
}
