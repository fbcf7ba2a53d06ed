/*
 * Keeps an attached IsGazeOver flag and, when it changes on a Control whose custom visual state
 * manager is a GazeEnabledVisualStateManager, moves that control into the manager's gaze-over or
 * not-gaze-over state. On any other object, or a control with a different manager, the value is
 * only stored.
 */
using System.Windows;
using Tobii.Branding.Controls.VisualStateManagers;


namespace Tobii.Branding.ThemesExtensions
{
    public static class ControlState
    {
        /// <summary>
        /// AffectsRender makes each change also invalidate the element's rendering, besides running
        /// the callback.
        /// </summary>
        public static readonly DependencyProperty IsGazeOverProperty = DependencyProperty.RegisterAttached(
            "IsGazeOver",
            typeof(bool),
            typeof(ControlState),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsRender,
                IsGazeOverChangedCallback));

        public static bool GetIsGazeOver(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsGazeOverProperty);
        }

        public static void SetIsGazeOver(DependencyObject obj, bool value)
        {
            obj.SetValue(IsGazeOverProperty, value);
        }
        private static void IsGazeOverChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (!(dependencyObject is System.Windows.Controls.Control control))
            {
                return;
            }

            var isGazeOver = (bool)dependencyPropertyChangedEventArgs.NewValue;

            // The state names come from the manager instance set on the control, so each template
            // picks the names its VisualStateGroups use.
            if (!(VisualStateManager.GetCustomVisualStateManager(control) is GazeEnabledVisualStateManager customVisualStateManager))
                return;

            // Transitions are enabled, so any animations the template defines for the switch will
            // play.
            VisualStateManager.GoToState(control,
                isGazeOver ? customVisualStateManager.GazeOverStateName : customVisualStateManager.NotGazeOverStateName, true);
        }

    }
}
