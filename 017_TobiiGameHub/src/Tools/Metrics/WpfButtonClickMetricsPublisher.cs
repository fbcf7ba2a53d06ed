/*
 * Reports clicks on any WPF button in the application as metric events, except for buttons wired
 * through Caliburn.Micro messages. Start registers a class-level handler for the ButtonBase Click
 * routed event, so every button instance is covered without subscribing to each control.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Caliburn.Micro;
using Tobii.GameHub.CustomControls.Components;

namespace Tobii.GameHub.Tools.Metrics
{
    public class WpfButtonClickMetricsPublisher : MetricPublisher
    {
        public void HandleClick(object sender, RoutedEventArgs e)
        {
            // Buttons without a DataContext are ignored, because the target name comes from that
            // object's type. Buttons with attached Caliburn messages are skipped, since their
            // actions go through ActionMessage instead.
            if (sender is ButtonBase button && button.DataContext != null && !IsHandledByCaliburn(button))
            {
                var methodName = default(string); 

                if (sender is ToggleButton toggleButton &&
                    toggleButton.GetBindingExpression(ToggleButton.IsCheckedProperty)?.ResolvedSource is SettingsToggle settingsToggle)
                {
                    // For a toggle whose IsChecked is bound to a SettingsToggle, the method name
                    // is the property path that the SettingsToggle's Value is bound to.
                    methodName = settingsToggle.GetBindingExpression(SettingsToggle.ValueProperty)?.ResolvedSourcePropertyName;
                }

                var metricApplicationEvent = new MetricApplicationEvent
                {
                    EventDescription = button.Name + "Click",
                    TargetDescription = button.DataContext.GetType().Name.Replace("ViewModel", string.Empty),
                    Parameters = sender is ToggleButton ? new object[] {( sender as ToggleButton)?.IsChecked} : null,
                    MethodName = methodName
                };

                Publish(metricApplicationEvent);
            }
        }

        protected override void Start()
        {
            EventManager.RegisterClassHandler(typeof(ButtonBase), ButtonBase.ClickEvent, new RoutedEventHandler(HandleClick));
        }

        private static bool IsHandledByCaliburn(FrameworkElement fe)
        {
            return Message.GetAttach(fe) != null;
        }
    }
}
