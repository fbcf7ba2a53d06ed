using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using CefSharp.Wpf;

namespace Tobii.GameHub.CustomControls
{
    /// <summary>
    /// The embedded browser: it shows the bound address; links the controller says to open
    /// externally leave the browser, and a failed load is published as a BrowserErrorMessage.
    /// </summary>
    public class GameHubWebBrowserControl : UserControl
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            nameof(Address), typeof(string), typeof(GameHubWebBrowserControl),
            new PropertyMetadata(null, (d, e) => ((GameHubWebBrowserControl)d)._browser.Address = (string)e.NewValue));

        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
            nameof(Controller), typeof(IGameHubWebBrowserController), typeof(GameHubWebBrowserControl),
            new PropertyMetadata(null, (d, e) => ((GameHubWebBrowserControl)d).OnControllerChanged(
                (IGameHubWebBrowserController)e.OldValue, (IGameHubWebBrowserController)e.NewValue)));

        private readonly ChromiumWebBrowser _browser;

        public GameHubWebBrowserControl()
        {
            _browser = new ChromiumWebBrowser { MenuHandler = new ContextMenuHandler() };
            _browser.LoadError += (sender, args) =>
                IoC.Get<IEventAggregator>().PublishOnUIThread(new BrowserErrorMessage(args.FailedUrl));
            Content = _browser;
        }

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

        private void OnControllerChanged(IGameHubWebBrowserController oldController, IGameHubWebBrowserController newController)
        {
            if (oldController != null)
            {
                oldController.RequestReload -= _browser.Reload;
            }

            _browser.RequestHandler = newController == null ? null : new GameHubRequestHandler(newController);
            if (newController != null)
            {
                newController.RequestReload += _browser.Reload;
            }
        }
    }
}
