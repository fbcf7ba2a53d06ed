using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using EventTrigger = System.Windows.Interactivity.EventTrigger;
using Caliburn.Micro;
using Tobii.GameHub.Next.Infrastructure.Statistics;

namespace Tobii.GameHub.Behaviors
{
    /// <summary>
    /// The LogStatistics triggers a statistic log. 
    /// It can be used directly in XAML as an attached Dependency property or as an action on a trigger.
    /// </summary>
    /// 
    /// <example>
    /// Using LogStatistics as a attached Dependency property.
    /// <code xaml>
    ///<![CDATA[
    ///   <Button behavior:LogStatistics.OnClick="LoginClicked" />
    ///]]>
    /// </code>
    /// Using LogStatistics as an action on a trigger.
    /// <code xaml>
    ///<![CDATA[
    ///  <i:Interaction.Triggers>
    ///    <i:EventTrigger EventName="Click">
    ///      <behavior:LogStatistics Key="LoginClicked" />
    ///   </i:EventTrigger>
    ///  </i:Interaction.Triggers>
    ///]]>
    /// </code>
    /// </example>
    ///
    /// <seealso cref="System.Windows.Interactivity.TriggerAction{T}" />
    public class LogStatistics : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(
            nameof(Key), typeof(string), typeof(LogStatistics), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The default Argument is an empty string, not null, so Record receives an empty string
        /// when none is set.
        /// </summary>
        public static readonly DependencyProperty ArgumentProperty = DependencyProperty.Register(
            nameof(Argument), typeof(object), typeof(LogStatistics), new PropertyMetadata(string.Empty));


        /// <summary>
        /// Setting OnClick creates or reuses a Click trigger with a LogStatistics action on the
        /// element.
        /// </summary>
        public static readonly DependencyProperty OnClickProperty = DependencyProperty.RegisterAttached(
            "OnClick", typeof(string), typeof(LogStatistics), new PropertyMetadata(string.Empty, LogOnClickChanged));

        public string Key
        {
            get => (string) GetValue(KeyProperty);
            set => SetValue(KeyProperty, value);
        }

        public object Argument
        {
            get => GetValue(ArgumentProperty);
            set => SetValue(ArgumentProperty, value);
        }

        public static string GetOnClick(DependencyObject obj)
        {
            return (string) obj.GetValue(OnClickProperty);
        }

        public static void SetOnClick(DependencyObject obj, string value)
        {
            obj.SetValue(OnClickProperty, value);
        }

        private static void LogOnClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reuses an existing LogStatistics inside a Click trigger so that changing OnClick
            // again updates the key instead of adding a second trigger that would log twice.
            var log = Interaction.GetTriggers(d)
                .OfType<EventTrigger>()
                .Where(et => et.EventName == "Click")
                .SelectMany(i => i.Actions).OfType<LogStatistics>().FirstOrDefault();

            if (log == null)
            {
                log = new LogStatistics();
                var eventTrigger = new EventTrigger {EventName = "Click"};
                eventTrigger.Actions.Add(log);
                Interaction.GetTriggers(d).Add(eventTrigger);
            }

            // Called only when the value changes; setting null would throw here.
            log.Key = e.NewValue.ToString();
        }

        protected override void Invoke(object parameter)
        {
            // The recorder is resolved on each click, so it only has to be registered by the time
            // a click happens.
            IoC.Get<IStatisticsRecorder>().Record(Key, Argument);
        }
    }
}
