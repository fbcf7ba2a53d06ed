/*
 * Main application window, kept alive in the background and brought forward from outside. The
 * constructor subscribes to an inter-process show signal and to the tray icon's double-click, open
 * and quit events. Once the native window exists, a hotkey helper is attached; its block and
 * unblock events toggle an overlay that stops interaction with the window. Closing detaches the
 * helper's and tray icon's handlers and disposes the helper, while hiding leaves everything wired
 * so the window can be shown again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Tobii.Common.Logging;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Extensions;
using Tobii.Oem.Gaming.Common.Input.Notification;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.GameHubViews
{
    public partial class MainView : Window
    {
        /// <summary>
        /// Built in the constructor but usable only after Initialize receives this window in
        /// OnSourceInitialized.
        /// </summary>
        private readonly WindowHotkeyHelper _hotkeyHelper;
        private readonly InfiniteScreenNotifyIcon _infiniteScreenNotifyIcon;
        private readonly ShowWindowIpcEvent _showWindowIpcEvent;

        public MainView(
            IUIPauser uiPauser,
            InfiniteScreenNotifyIcon infiniteScreenNotifyIcon,
            WindowProcedureListener windowProcedureListener,
            ShowWindowIpcEvent showWindowIpcEvent)
        {
            _showWindowIpcEvent = showWindowIpcEvent;
            _showWindowIpcEvent.SignalReceived += ShowWindowIpcEventSignalReceivedEventHandler;

            _hotkeyHelper = new WindowHotkeyHelper(uiPauser, windowProcedureListener);
            InitializeComponent();

            _infiniteScreenNotifyIcon = infiniteScreenNotifyIcon;
            _infiniteScreenNotifyIcon.DoubleClick += InfiniteScreenNotifyIconDoubleClickEventHandler;
            _infiniteScreenNotifyIcon.OpenWindowMenuItemClick += InfiniteScreenNotifyIconOpenWindowClickedEventHandler;
            _infiniteScreenNotifyIcon.QuitMenuItemClick += InfiniteScreenNotifyIconQuitMenuItemClickEventHandler;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The helper needs the window's native handle, which exists only from this point, so
            // it cannot be initialized in the constructor.
            _hotkeyHelper.Initialize(this);
            // Collapses the overlay before the helper's events are attached, so the window starts
            // out accepting input.
            UnblockUiInput();
            _hotkeyHelper.BlockUserInput += BlockUiInput;
            _hotkeyHelper.UnblockUserInput += UnblockUiInput;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _hotkeyHelper.BlockUserInput -= BlockUiInput;
            _hotkeyHelper.UnblockUserInput -= UnblockUiInput;
            _hotkeyHelper.Dispose();

            if (_infiniteScreenNotifyIcon.IsNotNull())
            {
                _infiniteScreenNotifyIcon.DoubleClick -= InfiniteScreenNotifyIconDoubleClickEventHandler;
                _infiniteScreenNotifyIcon.OpenWindowMenuItemClick -= InfiniteScreenNotifyIconOpenWindowClickedEventHandler;
                _infiniteScreenNotifyIcon.QuitMenuItemClick -= InfiniteScreenNotifyIconQuitMenuItemClickEventHandler;
            }
        }

        private void BlockUiInput()
        {
            // Input is blocked by showing this overlay from the markup; collapsing it again
            // restores input.
            UiBlockingRectangle.Visibility = Visibility.Visible;
        }

        private void UnblockUiInput()
        {
            UiBlockingRectangle.Visibility = Visibility.Collapsed;
        }

        private void ShowWindowIpcEventSignalReceivedEventHandler(object sender, EventArgs eventArgs)
        {
            // The signal may arrive off the UI thread, so the window call is passed to the UI
            // thread.
            Execute.OnUIThread(ShowAndFocusWindow);
        }

        private void InfiniteScreenNotifyIconQuitMenuItemClickEventHandler(object sender, EventArgs eventArgs)
        {
            this.LogInfo("Closing application from Tray>Quit");
            Execute.OnUIThread(Close);
        }

        private void InfiniteScreenNotifyIconOpenWindowClickedEventHandler(object sender, EventArgs eventArgs)
        {
            Execute.OnUIThread(ShowAndFocusWindow);
        }

        private void InfiniteScreenNotifyIconDoubleClickEventHandler(object sender, EventArgs eventArgs)
        {
            Execute.OnUIThread(ShowAndFocusWindow);
        }

        private void ShowAndFocusWindow()
        {
            Show();
            // Restores a minimized window before Activate and Focus bring it to the front.
            WindowState = WindowState.Normal;
            Activate();
            Focus();
        }

        /// <summary>
        /// Hides instead of closing, so OnClosed cleanup does not run and the tray icon or show
        /// signal can show the window again.
        /// </summary>
        private void HideWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Hide();
        }
    }
}
