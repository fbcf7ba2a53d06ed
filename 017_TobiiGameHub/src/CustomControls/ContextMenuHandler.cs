/*
 * Disables the browser's context menu. Nothing is added to or removed from the menu model, and the
 * menu is never shown because RunContextMenu claims it without displaying anything.
 */
using CefSharp;

namespace Tobii.GameHub.CustomControls
{
    public class ContextMenuHandler : IContextMenuHandler
    {
        public void OnBeforeContextMenu(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame,
            IContextMenuParams parameters,
            IMenuModel model)
        {
        }

        /// <summary>
        /// Returning true reports every menu command as handled, so none of the browser's default
        /// command actions run.
        /// </summary>
        public bool OnContextMenuCommand(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame,
            IContextMenuParams parameters,
            CefMenuCommand commandId,
            CefEventFlags eventFlags)
        {
            return true;
        }

        public void OnContextMenuDismissed(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame)
        {
        }

        public bool RunContextMenu(
            IWebBrowser browserControl,
            IBrowser browser,
            IFrame frame,
            IContextMenuParams parameters,
            IMenuModel model,
            IRunContextMenuCallback callback)
        {
            // Suppresses default menu
            return true;
        }
    }
}
