/*
 * Data passed from metric publishers to handlers, describing which action ran, on which target and
 * with which parameters.
 */
namespace Tobii.GameHub.Tools.Metrics
{
    public class MetricApplicationEvent
    {
        public string EventDescription { get; set; }
        public object Sender { get; set; }
        public string TargetDescription { get; set; }
        public object[] Parameters { get; set; }
        public string MethodName { get; set; }
        public string AreaDescription { get; set; }
    }
}
