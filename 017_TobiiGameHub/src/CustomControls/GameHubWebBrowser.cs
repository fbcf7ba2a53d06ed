using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using CefSharp;
using CefSharp.Wpf;

namespace Tobii.GameHub.CustomControls
{
    /// <summary>
    /// The embedded browser: it shows the bound address; links the controller says to open
    /// externally leave the browser, and a failed load is published as a BrowserErrorMessage.
    /// Chromium itself is set up once for the whole app, with the app's file and resource schemes,
    /// and shut down on exit.
    /// </summary>
    public class GameHubWebBrowser : UserControl
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(GameHubWebBrowser),
            new PropertyMetadata(null, (d, e) => ((GameHubWebBrowser)d)._browser.Address = (string)e.NewValue));

        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
            nameof(Controller), typeof(IGameHubWebBrowserController), typeof(GameHubWebBrowser),
            new PropertyMetadata(null, (d, e) => ((GameHubWebBrowser)d).OnControllerChanged(
                (IGameHubWebBrowserController)e.OldValue, (IGameHubWebBrowserController)e.NewValue)));

        private readonly ChromiumWebBrowser _browser;

        public GameHubWebBrowser()
        {
            _browser = new ChromiumWebBrowser { MenuHandler = new ContextMenuHandler() };
            // LoadError is raised on a Chromium thread, so the message is published on the UI
            // thread.
            _browser.LoadError += (sender, args) =>
                IoC.Get<IEventAggregator>().PublishOnUIThread(new BrowserErrorMessage(args.FailedUrl));
            Content = _browser;
        }

        public static bool IsChromiumInitialized => Cef.IsInitialized;

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public IGameHubWebBrowserController Controller
        {
            get => (IGameHubWebBrowserController)GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        public static void InitializeChromium()
        {
            // Cef.Initialize may run only once per process, so a repeated call returns here.
            if (Cef.IsInitialized)
            {
                return;
            }

            // One factory serves both custom schemes.
            var schemeHandlerFactory = new CefSharpSchemeHandlerFactory();
            var settings = new CefSettings();
            settings.RegisterScheme(new CefCustomScheme { SchemeName = schemeHandlerFactory.GameHubFileSchema, SchemeHandlerFactory = schemeHandlerFactory });
            settings.RegisterScheme(new CefCustomScheme { SchemeName = schemeHandlerFactory.GameHubResourceSchema, SchemeHandlerFactory = schemeHandlerFactory });
            // The schemes must be in the settings before Initialize, since they cannot be added
            // afterwards.
            Cef.Initialize(settings);
        }

        public static void ShutdownChromium()
        {
            // Shutting down only when initialized makes a call without InitializeChromium
            // harmless.
            if (Cef.IsInitialized)
            {
                Cef.Shutdown();
            }
        }

        private void OnControllerChanged(IGameHubWebBrowserController oldController, IGameHubWebBrowserController newController)
        {
            // Detaching keeps a replaced controller from reloading this browser.
            if (oldController != null)
            {
                oldController.RequestReload -= _browser.Reload;
            }

            // A null controller removes the request handler, so Chromium's default request
            // handling applies.
            _browser.RequestHandler = newController == null ? null : new GameHubRequestHandler(newController);
            if (newController != null)
            {
                newController.RequestReload += _browser.Reload;
            }
        }
    }
}
