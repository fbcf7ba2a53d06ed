using CefSharp;

namespace Tobii.GameHub.CustomControls
{
    /// <summary>
    /// Chromium for the whole app: set up once with the game hub file and resource schemes, shut
    /// down on exit. The browser itself is GameHubWebBrowserControl.
    /// </summary>
    public static class GameHubWebBrowser
    {
        public static bool IsChromiumInitialized => Cef.IsInitialized;

        public static void InitializeChromium()
        {
            if (Cef.IsInitialized)
            {
                return;
            }

            var schemeHandlerFactory = new CefSharpSchemeHandlerFactory();
            var settings = new CefSettings();
            settings.RegisterScheme(new CefCustomScheme { SchemeName = schemeHandlerFactory.GameHubFileSchema, SchemeHandlerFactory = schemeHandlerFactory });
            settings.RegisterScheme(new CefCustomScheme { SchemeName = schemeHandlerFactory.GameHubResourceSchema, SchemeHandlerFactory = schemeHandlerFactory });
            Cef.Initialize(settings);
        }

        public static void ShutdownChromium()
        {
            if (Cef.IsInitialized)
            {
                Cef.Shutdown();
            }
        }
    }
}
