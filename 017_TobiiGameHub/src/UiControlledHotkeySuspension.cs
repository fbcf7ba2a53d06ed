/*
 * Suspends hotkeys while keyboard focus sits in a TextBox inside any application window, and
 * re-checks this after every processed input event. Each check first clears the previous state,
 * then suspends hotkeys and tracks the focused TextBox if one is found. If that TextBox becomes
 * hidden, focus moves to its window, so a later check no longer finds it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tobii.GameHub.Core;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;

namespace Tobii.GameHub
{
    public class UiControlledHotkeySuspension : IHotkeySuspension, IRunAtStartup
    {
        private TextBox _focusedTextBox;

        public bool AreHotkeysSuspended { get; set; }

        public void Run()
        {
            InputManager.Current.PostProcessInput += OnPostProcessInput;
        }

        private void OnPostProcessInput(object sender, ProcessInputEventArgs e)
        {
            // Clearing first means suspension lasts only as long as a TextBox still holds focus
            // after this input, and the old visibility handler is detached before any new one is
            // attached.
            ResetFocusedTextbox();

            foreach (Window window in Application.Current.Windows)
            {
                if (window.IsKeyboardFocusWithin)
                {
                    if (FocusManager.GetFocusedElement(window) is TextBox textBox)
                    {
                        AreHotkeysSuspended = true;
                        _focusedTextBox = textBox;
                        _focusedTextBox.IsVisibleChanged += OnFocusedTextboxVisibilityChanged;
                    }
                }
            }
        }

        private void ResetFocusedTextbox()
        {
            if (_focusedTextBox != null)
            {
                _focusedTextBox.IsVisibleChanged -= OnFocusedTextboxVisibilityChanged;
            }
            _focusedTextBox = null;
            AreHotkeysSuspended = false;
        }

        private void OnFocusedTextboxVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the currently tracked box counts, so handlers still firing for a previously
            // tracked TextBox are ignored.
            if (sender == _focusedTextBox && !_focusedTextBox.IsVisible)
            {
                var window = Window.GetWindow(_focusedTextBox);
                window?.Focus();
            }
        }
    }
}
