/*
 * Closes a bound Popup whenever a mouse button is released over the attached element, using the
 * tunneling PreviewMouseUp so it runs before child controls handle the release.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Tobii.GameHub.Behaviors
{
    public class ClosePopupBehavior : Behavior<FrameworkElement>
    {
        public Popup TargetPopup
        {
            get => (Popup) GetValue(TargetPopupProperty);
            set => SetValue(TargetPopupProperty, value);
        }

        public static readonly DependencyProperty TargetPopupProperty = DependencyProperty.Register("TargetPopup",
            typeof(Popup), typeof(ClosePopupBehavior));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseUp += OnPreviewMouseUp;
        }

        /// <summary>
        /// Unsubscribing before the base call runs while AssociatedObject is still set.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseUp -= OnPreviewMouseUp;
            base.OnDetaching();
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // With no TargetPopup bound, the release is ignored.
            if (TargetPopup != null)
            {
                TargetPopup.IsOpen = false;
            }
        }
    }
}
