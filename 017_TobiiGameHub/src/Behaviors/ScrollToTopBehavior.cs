/*
 * Scrolls a ScrollViewer to the top when AutoScrollToTop becomes true, then resets the flag on the
 * next scroll change so that a later true can trigger again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Tobii.GameHub.Behaviors
{
    public class ScrollToTopBehavior : Behavior<ScrollViewer>
    {
        public static readonly DependencyProperty AutoScrollToTopProperty = DependencyProperty.Register(
            nameof(AutoScrollToTop), typeof(bool), typeof(ScrollToTopBehavior),
            new PropertyMetadata(OnAutoScrollToTopChanged));

        public bool AutoScrollToTop
        {
            get => (bool) GetValue(AutoScrollToTopProperty);
            set => SetValue(AutoScrollToTopProperty, value);
        }

        protected override void OnAttached()
        {
            AssociatedObject.ScrollChanged += OnScrollChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ScrollChanged -= OnScrollChanged;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (AutoScrollToTop)
            {
                // Clearing the flag, including on the ScrollChanged raised by ScrollToTop itself,
                // returns it to false. Without this, setting true again would not be a change and
                // would not scroll.
                AutoScrollToTop = false;
            }
        }

        private static void OnAutoScrollToTopChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true scrolls; a change to false, or one made before attachment
            // while AssociatedObject is null, does nothing.
            if (obj is ScrollToTopBehavior self && e.NewValue is bool scrollToTop && scrollToTop)
            {
                self.AssociatedObject?.ScrollToTop();
            }
        }
    }
}
