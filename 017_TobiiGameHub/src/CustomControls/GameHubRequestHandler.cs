/*
 * Intercepts each navigation and lets the controller divert URLs it chooses to an external opener.
 * All other navigations follow the base request handler's default, as does every navigation when
 * no controller was passed.
 */
using CefSharp;
using CefSharp.Handler;

namespace Tobii.GameHub.CustomControls
{
    public class GameHubRequestHandler : RequestHandler
    {
        private readonly IGameHubWebBrowserController _controller;

        public GameHubRequestHandler(IGameHubWebBrowserController controller)
        {
            _controller = controller;
        }

        protected override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            if (_controller != null && _controller.ShouldOpenExternally(request.Url))
            {
                _controller.OpenExternally(request.Url);
                // True cancels the navigation inside the embedded browser.
                return true;
            }

            return base.OnBeforeBrowse(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect);
        }
    }
}
