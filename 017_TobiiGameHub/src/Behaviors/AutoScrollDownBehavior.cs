/*
 * Keeps a ScrollViewer at its bottom whenever its content height changes: every layout pass
 * compares the current extent height with the last one seen and, on a difference, scrolls to the
 * end.
 */
using System;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Tobii.GameHub.Behaviors
{
    public class AutoScrollDownBehavior : Behavior<ScrollViewer>
    {
        ScrollViewer _scrollViewer;
        double _height;

        protected override void OnAttached()
        {
            base.OnAttached();

            _scrollViewer = AssociatedObject;
            _scrollViewer.LayoutUpdated += _layoutUpdated;
        }

        private void _layoutUpdated(object sender, EventArgs e)
        {
            // Only a height change scrolls, so the user can scroll up freely until the content
            // grows or shrinks.
            if (_scrollViewer.ExtentHeight != _height)
            {
                _scrollViewer.ScrollToVerticalOffset(_scrollViewer.ExtentHeight);
                _height = _scrollViewer.ExtentHeight;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (_scrollViewer != null)
            {
                _scrollViewer.LayoutUpdated -= _layoutUpdated;
            }
        }
    }
}
