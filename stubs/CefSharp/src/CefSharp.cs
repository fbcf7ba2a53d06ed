// Plain stand-in for CefSharp: the handler interfaces, ResourceHandler, Handler.RequestHandler,
// Cef start-up and settings. No browser engine: nothing is fetched or rendered.
using System;
using System.Collections.Generic;
using System.IO;

namespace CefSharp
{
    public interface IWebBrowser
    {
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
    }

    public interface IRunContextMenuCallback
    {
    }

    public enum CefMenuCommand
    {
        NotFound = -1
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IResourceHandler
    {
    }

    public class ResourceHandler : IResourceHandler
    {
        public static ResourceHandler FromStream(Stream stream, string mimeType)
        {
            // This stub ignores stream and mimeType. CefSharp's FromStream returns a handler that
            // serves that stream with that MIME type.
            return new ResourceHandler();
        }
    }

    public interface ISchemeHandlerFactory
    {
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IRequestHandler
    {
        /// <summary>
        /// True cancels the navigation.
        /// </summary>
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(string failedUrl)
        {
            FailedUrl = failedUrl;
        }

        public string FailedUrl { get; }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }

        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public class CefSettings
    {
        internal List<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }
    }

    public static class Cef
    {
        private static readonly Dictionary<string, ISchemeHandlerFactory> Schemes = new Dictionary<string, ISchemeHandlerFactory>();

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// CefSharp's Initialize returns whether start-up succeeded. This one returns nothing and
        /// always marks Cef as initialized.
        /// </summary>
        public static void Initialize(CefSettings settings)
        {
            foreach (var scheme in settings.CefCustomSchemes)
            {
                Schemes[scheme.SchemeName] = scheme.SchemeHandlerFactory;
            }

            IsInitialized = true;
        }

        public static void Shutdown()
        {
            Schemes.Clear();
            IsInitialized = false;
        }

        internal static ISchemeHandlerFactory SchemeHandlerFactoryFor(string schemeName)
        {
            Schemes.TryGetValue(schemeName, out var factory);
            return factory;
        }
    }

    internal sealed class Request : IRequest
    {
        public Request(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}

namespace CefSharp.Handler
{
    public class RequestHandler : IRequestHandler
    {
        bool IRequestHandler.OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return OnBeforeBrowse(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect);
        }

        protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }
    }
}
