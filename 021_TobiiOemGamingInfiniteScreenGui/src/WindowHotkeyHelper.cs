/*
 * Ties a WPF window to a UI pauser. While the UI is paused, keyboard navigation in the window is
 * switched off and BlockUserInput is raised; on resume, navigation returns and UnblockUserInput is
 * raised. Initialize must be called with the window before any pause is handled, because it stores
 * the window, subscribes to the pauser and hands the window handle to the window procedure
 * listener. Dispose undoes both steps.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    using System;

    using Caliburn.Micro;

    using Common;
    using Common.Input.Notification;

    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;

    public sealed class WindowHotkeyHelper : IDisposable
    {
        public event Action BlockUserInput;
        public event Action UnblockUserInput;

        private readonly IUIPauser _uiPauser;
        private readonly WindowProcedureListener _windowProcedureListener;

        private Window _mainView;

        public WindowHotkeyHelper(
            IUIPauser uiPauser,
            WindowProcedureListener windowProcedureListener)
        {
            _uiPauser = uiPauser;
            _windowProcedureListener = windowProcedureListener;
        }

        public void Dispose()
        {
            // Removing handlers that were never added does nothing, so Dispose also works without
            // Initialize.
            if (_uiPauser != null)
            {
                _uiPauser.PauseRequested -= UiPauserPauseRequested;
                _uiPauser.ResumeRequested -= UiPauserResumeRequested;
            }

            _windowProcedureListener.Uninitialize();
        }

        public void Initialize(Window mainView)
        {
            _mainView = mainView;
            _uiPauser.PauseRequested += UiPauserPauseRequested;
            _uiPauser.ResumeRequested += UiPauserResumeRequested;

            var windowInteropHelper = new WindowInteropHelper(_mainView);
            // The window needs an existing handle; WindowInteropHelper.Handle is IntPtr.Zero until
            // the window's handle has been created.
            _windowProcedureListener.Initialize(windowInteropHelper.Handle);
        }

        private void UiPauserPauseRequested(object sender, EventArgs e)
        {
            // The work is sent to the UI thread because the window's dependency properties can
            // only be set there.
            Execute.OnUIThread(() =>
            {
                DisableKeyboardNavigation();
                // Navigation is disabled before subscribers are told.
                BlockUserInput?.Invoke();
            });
        }

        private void UiPauserResumeRequested(object sender, EventArgs e)
        {
            Execute.OnUIThread(() =>
            {
                EnableKeyboardNavigation();
                UnblockUserInput?.Invoke();
            });
        }

        private void DisableKeyboardNavigation()
        {
            // None on the window blocks Tab, Ctrl+Tab and arrow-key focus moves across the whole
            // element tree under it.
            KeyboardNavigation.SetTabNavigation(_mainView, KeyboardNavigationMode.None);
            KeyboardNavigation.SetControlTabNavigation(_mainView, KeyboardNavigationMode.None);
            KeyboardNavigation.SetDirectionalNavigation(_mainView, KeyboardNavigationMode.None);
        }

        private void EnableKeyboardNavigation()
        {
            // Continue is the WPF default for these properties, so resuming restores default
            // navigation rather than any earlier custom value.
            KeyboardNavigation.SetTabNavigation(_mainView, KeyboardNavigationMode.Continue);
            KeyboardNavigation.SetControlTabNavigation(_mainView, KeyboardNavigationMode.Continue);
            KeyboardNavigation.SetDirectionalNavigation(_mainView, KeyboardNavigationMode.Continue);
        }
    }
}
