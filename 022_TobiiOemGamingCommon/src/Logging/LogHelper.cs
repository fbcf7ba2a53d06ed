/*
 * Sets up process-wide logging at startup and tears it down at exit. Init stores the log path and
 * starts crash reporting. It then configures the log4net root with a rolling file appender and a
 * colored console appender, and hands a log4net factory to LoggingService. Finally it subscribes
 * handlers that log unhandled AppDomain exceptions and unobserved task exceptions. End removes
 * those two handlers and shuts log4net down, so it belongs after Init, near process exit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Tobii.Common.Logging;

namespace Tobii.Oem.Gaming.Common.Logging
{
    public static class LogHelper
    {
        private const string HockeyAppId = "YOUR_HOCKEYAPP_APP_ID";

        /// <summary>
        /// SetupLog4Net reads this as the rolling file's base name, so Init must assign it before
        /// configuring log4net.
        /// </summary>
        private static string _logPath;

        public static void Init(string logPath)
        {
            _logPath = logPath;
            HockeyAppHelper.Init(HockeyAppId);

            SetupLog4Net();

            LoggingService.Init(new Log4NetLoggerFactory());

            // These handlers run alongside the ones HockeyAppHelper.Init registers; End removes
            // only these two.
            AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs args)
        {
            // Marking the exception observed keeps the runtime's unobserved-exception policy from
            // escalating it.
            args.SetObserved();
            sender.LogError("Unhandled exception(s) in background task.");
            // Flatten unwraps nested AggregateExceptions so each inner exception is logged on its
            // own. Returning true for every one stops Handle from rethrowing.
            args.Exception.Flatten().Handle(e =>
            {
                sender.LogError("Unhandled exception details", e);
                return true;
            });
        }

        private static void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var exception = e.ExceptionObject as Exception;
                if (exception != null)
                {
                    // The inner exception is logged in place of the outer one whenever it exists.
                    // An ExceptionObject that is not an Exception takes the else branch.
                    sender.LogError("Application Unhandled exception", exception.InnerException ?? exception);
                }
                else
                {
                    sender.LogError("Application Unhandled exception with no exception information");
                }
            }
            finally
            {
                // Placed in finally so the process exits with code 1 even if logging throws.
                Environment.Exit(1);
            }
        }

        private static void SetupLog4Net(params IAppender[] additionalAppenders)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();

            var patternLayout = new PatternLayout
            {
                ConversionPattern = "%newline%date [%thread] %level Version:%property{appversion} %logger - %newline%message%newline"
            };
            // log4net layouts and appenders apply their settings only after ActivateOptions is
            // called.
            patternLayout.ActivateOptions();

            // With StaticLogFileName off, the active file is named _logPath plus an underscore,
            // the date as yyyy-MM-dd, and .txt. Composite mode rolls on each date change and also
            // whenever the file passes 1MB. MinimalLock holds the file open only while an event is
            // written.
            var roller = new RollingFileAppender
            {
                StaticLogFileName = false,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Composite,
                MaximumFileSize = "1MB",
                DatePattern = @"_yyyy-MM-dd'.txt'",
                File = _logPath,
                Layout = patternLayout,
                LockingModel = new FileAppender.MinimalLock()
            };

            roller.ActivateOptions();
            hierarchy.Root.AddAppender(roller);

            var colorConsoleAppender = new ColoredConsoleAppender { Layout = patternLayout };
            // Errors print white on red and Debug messages print green; other levels keep the
            // console's default colors.
            colorConsoleAppender.AddMapping(new ColoredConsoleAppender.LevelColors
            {
                Level = log4net.Core.Level.Error,
                ForeColor = ColoredConsoleAppender.Colors.White,
                BackColor = ColoredConsoleAppender.Colors.Red
            });
            colorConsoleAppender.AddMapping(new ColoredConsoleAppender.LevelColors
            {
                Level = log4net.Core.Level.Debug,
                ForeColor = ColoredConsoleAppender.Colors.Green
            });
            colorConsoleAppender.ActivateOptions();
            hierarchy.Root.AddAppender(colorConsoleAppender);

            // Apply additional appenders
            if (additionalAppenders != null)
            {
                // Null entries are skipped. Init passes no extra appenders, so this loop adds
                // nothing there.
                foreach (var additionalAppender in additionalAppenders.Where(a => a != null))
                {
                    hierarchy.Root.AddAppender(additionalAppender);
                }
            }

            // Root level All lets every event through, and Configured marks the repository as set
            // up in code.
            hierarchy.Root.Level = log4net.Core.Level.All;
            hierarchy.Configured = true;
            // Supplies the %property{appversion} token in the pattern with the executing
            // assembly's version, as a global context property shared by all events.
            GlobalContext.Properties["appversion"] = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static void End()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnCurrentDomainUnhandledException;
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
            // Shutdown flushes and closes every appender in the repository.
            LogManager.Shutdown();
        }
    }
}
