// Working replacement for the maker's logging library (Tobii.Common.Logging): the LogXxx extension
// methods on any object write through log4net, with a logger named after the caller's type.
using System;
using log4net;

namespace Tobii.Common.Logging
{
    public interface ILoggerFactory
    {
        ILog GetLogger(Type type);
    }

    public class Log4NetLoggerFactory : ILoggerFactory
    {
        public ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }
    }

    public static class LoggingService
    {
        private static ILoggerFactory _factory = new Log4NetLoggerFactory();

        public static void Init(ILoggerFactory factory)
        {
            _factory = factory;
        }

        internal static ILog GetLogger(object sender)
        {
            return _factory.GetLogger(sender?.GetType() ?? typeof(LoggingService));
        }
    }

    public static class LoggingExtensions
    {
        public static void LogDebug(this object sender, string message, params object[] details)
        {
            LoggingService.GetLogger(sender).Debug(Compose(message, details));
        }

        public static void LogInfo(this object sender, string message, params object[] details)
        {
            LoggingService.GetLogger(sender).Info(Compose(message, details));
        }

        public static void LogWarning(this object sender, string message, params object[] details)
        {
            LoggingService.GetLogger(sender).Warn(Compose(message, details));
        }

        public static void LogError(this object sender, string message, params object[] details)
        {
            LoggingService.GetLogger(sender).Error(Compose(message, details));
        }

        public static void LogError(this object sender, Exception exception)
        {
            LoggingService.GetLogger(sender).Error(exception.Message, exception);
        }

        private static string Compose(string message, object[] details)
        {
            return details == null || details.Length == 0 ? message : message + Environment.NewLine + string.Join(Environment.NewLine, details);
        }
    }
}
