/*
 * Adapts the program's logging interface to Serilog by translating each severity to the matching
 * Serilog level and forwarding the message and the optional exception.
 */
using System;
using Serilog.Events;
using Tobii.Gaming.Common.Net;
using ILogger = Tobii.Gaming.Common.Net.Abstractions.ILogger;
using LogEntrySeverity = Tobii.Gaming.Common.Net.Abstractions.LogEntrySeverity;

namespace Tobii.GameHub
{
  public class GameHubLogger : ILogger
  {
    private readonly Serilog.ILogger _serilog;

    public GameHubLogger(Serilog.ILogger serilog)
    {
      _serilog = serilog;
    }

    public void Write(LogEntrySeverity logEntrySeverity, string message)
    {
      var logEventLevel = GetLogEventLevel(logEntrySeverity);
      _serilog.Write(logEventLevel, message);
    }

    public void Write(LogEntrySeverity logEntrySeverity, Exception exception, string message)
    {
      var logEventLevel = GetLogEventLevel(logEntrySeverity);
      _serilog.Write(logEventLevel, exception, message);
    }

    /// <summary>
    /// One-to-one mapping, e.g. Warning becomes LogEventLevel.Warning. A value outside the six
    /// handled severities throws ArgumentOutOfRangeException instead of being logged at a guessed
    /// level.
    /// </summary>
    private LogEventLevel GetLogEventLevel(LogEntrySeverity logEntrySeverity)
    {
      switch (logEntrySeverity)
      {
        case LogEntrySeverity.Verbose:
          return LogEventLevel.Verbose;
        case LogEntrySeverity.Debug:
          return LogEventLevel.Debug;
        case LogEntrySeverity.Information:
          return LogEventLevel.Information;
        case LogEntrySeverity.Warning:
          return LogEventLevel.Warning;
        case LogEntrySeverity.Error:
          return LogEventLevel.Error;
        case LogEntrySeverity.Fatal:
          return LogEventLevel.Fatal;
        default:
          throw new ArgumentOutOfRangeException(nameof(logEntrySeverity), logEntrySeverity, null);
      }
    }
  }
}
