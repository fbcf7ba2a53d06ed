/*
 * Bridges Splat's logger interface to the application's logger. Messages at or above Level are
 * converted to the application's severity and forwarded. Register installs one adapter as a
 * constant in Splat's service locator, so Splat-based libraries log through it.
 */
using System;
using Splat;
using LogLevel = Splat.LogLevel;
using LogEntrySeverity = Tobii.Gaming.Common.Net.Abstractions.LogEntrySeverity;

namespace Tobii.Gaming.Squirrel.Net.Internal
{
    internal class SplatLogAdapter : ILogger
    {
        private readonly Common.Net.Abstractions.ILogger _logger;

        public SplatLogAdapter(Common.Net.Abstractions.ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Threshold for forwarding; messages below it are dropped.
        /// </summary>
        public LogLevel Level { get; set; }

        public void Write(string message, LogLevel logLevel)
        {
            // Comparison uses the enum's numeric order.
            if (logLevel >= Level)
            {
                _logger.Write(ToLogEventLevel(logLevel), message);
            }
        }

        /// <summary>
        /// Maps each Splat level one-to-one onto the application's severity, for example Warn to
        /// Warning.
        /// </summary>
        private static LogEntrySeverity ToLogEventLevel(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Debug:
                    return LogEntrySeverity.Debug;
                case LogLevel.Info:
                    return LogEntrySeverity.Info;
                case LogLevel.Warn:
                    return LogEntrySeverity.Warning;
                case LogLevel.Error:
                    return LogEntrySeverity.Error;
                case LogLevel.Fatal:
                    return LogEntrySeverity.Fatal;
                default:
                    // Any level outside the five listed throws instead of being logged.
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }

        internal static void Register(Common.Net.Abstractions.ILogger logger)
        {
            // Registered as a constant, so the same adapter instance is resolved every time.
            Locator.CurrentMutable.RegisterConstant(new SplatLogAdapter(logger), typeof(ILogger));
        }
    }
}
