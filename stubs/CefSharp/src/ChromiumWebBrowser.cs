// Plain stand-in for CefSharp.Wpf ChromiumWebBrowser: asks the request handler before each
// navigation, serves the registered custom schemes through their factories (LoadError when the
// factory has nothing) and shows the address as text instead of a rendered page.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).Navigate()));

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public IRequestHandler RequestHandler { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public void Reload()
        {
            Navigate();
        }

        private void Navigate()
        {
            var address = Address;
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            var request = new Request(address);
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, null, null, request, false, false))
            {
                return;
            }

            var schemeEnd = address.IndexOf(':');
            var factory = schemeEnd > 0 ? Cef.SchemeHandlerFactoryFor(address.Substring(0, schemeEnd)) : null;
            if (factory != null && factory.Create(null, null, address.Substring(0, schemeEnd), request) == null)
            {
                LoadError?.Invoke(this, new LoadErrorEventArgs(address));
                return;
            }

            Content = new TextBlock { Text = address, TextWrapping = TextWrapping.Wrap };
        }
    }
}
