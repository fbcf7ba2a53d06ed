/*
 * Reports each Caliburn.Micro action invocation as a metric event, named after the invoked method
 * and the target view model.
 */
using Caliburn.Micro;

namespace Tobii.GameHub.Tools.Metrics
{
    public class CaliburnActionMetricsPublisher : MetricPublisher
    {
        private void InvokeAction(ActionExecutionContext context)
        {
            if (context != null)
            {
                var methodName = context.Message.MethodName;
                var eventDescription = methodName;
                // Every "ViewModel" occurrence is removed from the type name, so SettingsViewModel
                // becomes Settings; EventDescription simply repeats the method name.
                var targetDescription = context.Target.GetType().Name.Replace("ViewModel", string.Empty);
                var metricApplicationEvent = new MetricApplicationEvent()
                {
                    MethodName = methodName,
                    EventDescription = eventDescription,
                    TargetDescription = targetDescription
                };

                Publish(metricApplicationEvent);
            }
        }

        protected override void Start()
        {
            // This subscribes to a static event, so each call to Start adds another handler and
            // every action is then reported once per subscription.
            ActionMessage.InvokeAction += InvokeAction;
        }
    }
}
