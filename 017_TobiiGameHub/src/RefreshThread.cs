using System;
using System.Collections.Generic;
using Tobii.GameHub.Core;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub
{
    /// <summary>
    /// Refreshes every registered refreshable component once a second on one background loop,
    /// started through IRunAtStartup.
    /// </summary>
    public class RefreshThread : DisposableBase, IRunAtStartup
    {
        /// <summary>
        /// One pass per second, so each component is refreshed at most once a second.
        /// </summary>
        private static readonly TimeSpan ThreadLoopInterval = TimeSpan.FromSeconds(1);
        private readonly LoopThread _thread;
        private readonly IEnumerable<IRefreshable> _refreshables;

        public RefreshThread(IEnumerable<IRefreshable> refreshables, ILogger logger)
        {
            _refreshables = refreshables;
            _thread = new LoopThread("Refresh", ThreadLoopInterval, ThreadLoopProcedure, logger);
        }

        public void Run()
        {
            _thread.Start();
        }

        private void ThreadLoopProcedure()
        {
            // Components are refreshed one after another on the same thread, so a slow one delays
            // the rest of the pass.
            foreach (var refreshable in _refreshables)
            {
                refreshable.Refresh();
            }
        }

        protected override void DisposeManagedResources()
        {
            _thread.Dispose();
        }
    }
}
