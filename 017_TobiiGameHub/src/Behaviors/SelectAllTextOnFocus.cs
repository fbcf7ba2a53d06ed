/*
 * Selects all of a TextBox's text one second after it gains keyboard focus, unless the text
 * changes within that second. A left click on an unfocused box only gives it focus.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Tobii.GameHub.Behaviors
{
    public class SelectAllTextOnFocus : Behavior<TextBox>
    {
        DispatcherTimer _selectionTimer;

        /// <summary>
        /// Delay in milliseconds, fed to the timer as a one-second interval.
        /// </summary>
        private int SelectionDelayMs => 1000;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.GotKeyboardFocus += AssociatedObjectGotKeyboardFocus;
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectPreviewMouseLeftButtonDown;
            AssociatedObject.TextChanged += AssociatedObjectTextChanged;
            _selectionTimer = new DispatcherTimer();
            _selectionTimer.Tick += SelectionTimerTick;
            _selectionTimer.Interval = new TimeSpan(0, 0, 0, 0, SelectionDelayMs);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.GotKeyboardFocus -= AssociatedObjectGotKeyboardFocus;
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectPreviewMouseLeftButtonDown;
            AssociatedObject.TextChanged -= AssociatedObjectTextChanged;
            _selectionTimer.Stop();
            _selectionTimer = null;
        }

        void SelectionTimerTick(object sender, EventArgs e)
        {
            AssociatedObject.SelectAll();
            // Stopping after the first tick makes the selection happen once per focus.
            _selectionTimer.Stop();
        }

        void AssociatedObjectTextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing during the delay cancels the pending select-all, so the new input is not
            // selected.
            _selectionTimer.Stop();
        }

        void AssociatedObjectGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _selectionTimer.Start();
        }

        void AssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!AssociatedObject.IsKeyboardFocusWithin)
            {
                AssociatedObject.Focus();
                // Marking the click handled keeps the TextBox from placing the caret at the click
                // point; once it has focus, later clicks pass through normally.
                e.Handled = true;
            }
        }
    }
}
