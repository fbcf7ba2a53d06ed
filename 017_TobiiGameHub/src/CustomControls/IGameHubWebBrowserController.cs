/*
 * Decides which URLs open outside the embedded browser, opens them, and raises reload requests.
 */
using System;

namespace Tobii.GameHub.CustomControls
{
    public interface IGameHubWebBrowserController
    {
        void OpenExternally(string url);
        bool ShouldOpenExternally(string url);
        event Action RequestReload;
    }
}
