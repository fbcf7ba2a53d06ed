/*
 * Starts the WPF application by hand and lets only one instance run: a second launch signals the
 * running one through a ShowWindowIpcEvent and exits. The first instance sets up logging, places a
 * CaliburnBootstrapper in the application resources, merges the style and optional branding
 * dictionaries, and runs the message loop. Startup failures are logged and shown in a message box,
 * with Autofac resolution failures given their own resource message. An AppDomain-wide handler
 * does the same for exceptions that escape elsewhere. When the try ends normally or through a
 * catch, the finally block unhooks that handler, ends logging and exits with code 0.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    using Autofac.Core;

    using Common;
    using Common.Extensions;
    using Common.Logging;

    using Tobii.Common.Logging;

    using Properties;

    public class App : Application
    {
        /// <summary>
        /// Identity handed to SingleInstanceApplicationMutex in Main.
        /// </summary>
        private const string ApplicationGuid = "c3aee875-c459-4b48-8471-6aa5406c03ce";

        private static SingleInstanceApplicationMutex _singleInstanceMutex;

        [STAThread]
        public static void Main()
        {
            try
            {
                // Hooked before anything else so that failures in construction or bootstrapping
                // still reach the handler.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
                // The App is created before the mutex check; the WPF Application constructor sets
                // Application.Current, which the catch blocks and the handler use for logging.
                var app = new App();

                using (_singleInstanceMutex = new SingleInstanceApplicationMutex(ApplicationGuid))
                {
                    // A later launch starts no second UI: it sets the shared event so the first
                    // instance can show its window, then ends the process at once.
                    if (!_singleInstanceMutex.IsFirstInstance)
                    {
                        using (var showWindowIpcEvent = new ShowWindowIpcEvent())
                        {
                            showWindowIpcEvent.Signal();
                        }

                        Environment.Exit(0);
                    }

                    // The product name comes from the entry assembly's AssemblyProductAttribute;
                    // FirstOrDefault and ?. yield null when the attribute is absent.
                    var productName = Assembly.GetEntryAssembly()
                            .GetCustomAttributes(typeof (AssemblyProductAttribute), false).Cast<AssemblyProductAttribute>().FirstOrDefault()?.Product;
                    // The log base path is local application data, then a fixed vendor folder, the
                    // product name, Logs, and finally Log.
                    var logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tobii", productName, "Logs", "Log");
                    LogHelper.Init(logPath);
                    //Setup container and bootstrap application
                    var bootstrapper = new CaliburnBootstrapper();
                    // The bootstrapper is stored under the key "bootstrapper"; its constructor has
                    // already run Initialize and hooked Application startup, so it must exist
                    // before Run.
                    app.Resources.MergedDictionaries.Add(new ResourceDictionary { { "bootstrapper", bootstrapper } });
                    app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("./Styles/GazeInteractable.xaml", UriKind.Relative) });
                    app.LoadBrandingResources();
                    // Blocks until the application shuts down; leaving the using block then
                    // releases the mutex.
                    app.Run();
                }

                LogHelper.End();
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomainUnhandledException;
            }
            catch (DependencyResolutionException dependencyResolutionException)
            {
                // Autofac wraps failures raised while building a component in
                // DependencyResolutionException; the user sees a fixed resource message rather
                // than the raw exception text.
                dependencyResolutionException.LogError(dependencyResolutionException.Message);
                var message = InfiniteScreen.Properties.Resources.DependencyResolutionExceptionWindowMessage;
                Current.LogError(dependencyResolutionException);
                MessageBox.Show(message, InfiniteScreen.Properties.Resources.ExceptionWindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception exception)
            {
                Current.LogError(exception);
                MessageBox.Show(exception.Message, InfiniteScreen.Properties.Resources.ExceptionWindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomainUnhandledException;
                LogHelper.End();
                // Exits with 0 even after a caught error, so the exit code does not report the
                // failure.
                Environment.Exit(0);
            }
        }

        private void LoadBrandingResources()
        {
            try
            {
                // Pack URI to a component resource in the branding assembly; if it cannot be
                // loaded, the exception is swallowed and the default styles stay in use.
                var genericDict = new ResourceDictionary { Source = new Uri("pack://application:,,,/Tobii.GameHub;component/Themes/Generic.xaml", UriKind.Absolute) };
                Application.Current.Resources.MergedDictionaries.Add(genericDict);
            }
            catch (Exception)
            {
                // Ignore, branding module not compiled.
            }
        }

        /// <summary>
        /// ExceptionObject is not always an Exception, so that case is logged and shown with a
        /// generic "Unknown error." message instead.
        /// </summary>
        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var exception = unhandledExceptionEventArgs.ExceptionObject as Exception;
            if (exception.IsNotNull())
            {
                var message = exception.Message;
                Current.LogError(exception);
                MessageBox.Show(message, InfiniteScreen.Properties.Resources.ExceptionWindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            Current.LogError("Unknown error.");
            MessageBox.Show("Unknown error.", InfiniteScreen.Properties.Resources.ExceptionWindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
