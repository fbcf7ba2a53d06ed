using System;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.Gaming.Common.Net
{
    /// <summary>
    /// A named loop thread that runs a given action every interval; an optional action runs once
    /// when the thread starts. An exception from the loop is logged and the loop goes on.
    /// </summary>
    public class LoopThread : LoopedThread
    {
        private readonly string _name;
        private readonly Action _onStart;
        private readonly Action _loop;
        private readonly ILogger _logger;

        public LoopThread(string name, TimeSpan interval, Action loop, ILogger logger = null)
            : this(name, interval, null, loop, logger)
        {
        }

        public LoopThread(string name, TimeSpan interval, Action onStart, Action loop, ILogger logger = null)
            : base(interval)
        {
            _name = name;
            _onStart = onStart;
            _loop = loop;
            _logger = logger;
        }

        public bool IsRunning => IsThreadAlive;

        public bool IsPaused => IsThreadLoopPaused;

        public void Start() => StartThread();

        public void Stop() => StopThread();

        protected override void OnThreadStarted()
        {
            base.OnThreadStarted();
            _onStart?.Invoke();
        }

        protected override void ThreadLoopProcedure()
        {
            try
            {
                _loop();
            }
            catch (Exception e)
            {
                _logger?.Write(LogEntrySeverity.Error, e, $"{_name} loop failed.");
            }
        }
    }
}
