/*
 * Defines six log severity levels, with three alias names that share their values, and a logger
 * contract that writes a message with or without an exception.
 */
using System;

namespace Tobii.Gaming.Common.Net.Abstractions
{
    public enum LogEntrySeverity
    {
        Trace,
        Debug,
        Information,
        Warning,
        Error,
        Critical,
        Verbose = Trace,
        Info = Information,
        Fatal = Critical
    }

    public interface ILogger
    {
        void Write(LogEntrySeverity logEntrySeverity, string message);
        void Write(LogEntrySeverity logEntrySeverity, Exception exception, string message);
    }
}
