using System.Windows;
using System.Windows.Interactivity;
using Caliburn.Micro;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Behaviors
{
    /// <summary>
    /// The EyeXVisibilityBehavior Adjusts the visibility of UIElement if 
    /// the connected Tracking device is an EyeXDevice.
    /// </summary>
    /// 
    /// <example>
    /// Using EyeXBehavior.
    /// <code xaml>
    ///<![CDATA[
    ///  <Grid.Visibility>
    ///    <Binding Path="TobiiStreamEngineVerificationFailed">
    ///        <Binding.Converter>
    ///            <converters:BoolToVisibility FalseIsHidden="False"/>
    ///        </Binding.Converter>
    ///    </Binding>
    ///  </Grid.Visibility>     
    ///  <i:Interaction.Behaviors>
    ///    <behaviors:EyeXVisibilityBehavior DefaultVisibility="Visible" EyeXVisibility="Collapsed"/>
    ///  </i:Interaction.Behaviors>
    ///]]>
    /// </code>
    /// </example>
    ///
    public class EyeXVisibilityBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Any change to either visibility value recomputes the element's visibility at once.
        /// </summary>
        public static readonly DependencyProperty DefaultVisibilityProperty = DependencyProperty.Register(
            nameof(DefaultVisibility), typeof(Visibility), typeof(EyeXVisibilityBehavior),
            new FrameworkPropertyMetadata(Visibility.Visible, BehaviorPropertyChanged));

        public static readonly DependencyProperty EyeXVisibilityProperty = DependencyProperty.Register(
            nameof(EyeXVisibility), typeof(Visibility), typeof(EyeXVisibilityBehavior),
            new FrameworkPropertyMetadata(Visibility.Hidden, BehaviorPropertyChanged));

        /// <summary>
        /// Resolved from IoC on attach; until then UpdateVisibility does nothing.
        /// </summary>
        ITrackerStatusAdapter _trackerStatus;
        IDispatcher _disptacher;

        /// <summary>
        /// DefaultVisibility is the visibility of UIElement if no tracking device is connected
        /// or tracking device is not an EyeXDevice.
        /// </summary>
        public Visibility DefaultVisibility
        {
            get => (Visibility) GetValue(DefaultVisibilityProperty);
            set => SetValue(DefaultVisibilityProperty, value);
        }

        /// <summary>
        /// EyeXVisibility is the visibility of if tracking device is an EyeXDevice.
        /// </summary>
        public Visibility EyeXVisibility
        {
            get => (Visibility) GetValue(EyeXVisibilityProperty);
            set => SetValue(EyeXVisibilityProperty, value);
        }

        private static void BehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EyeXVisibilityBehavior)?.UpdateVisibility();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // IoC is queried on attach, so the services must be registered before the element is
            // loaded.
            _trackerStatus = IoC.Get<ITrackerStatusAdapter>();
            _disptacher = IoC.Get<IDispatcher>();
            _trackerStatus.TrackerCapabilityChanged += OnTrackerCapabilityChanged;
            // Applies the current state immediately rather than waiting for the first capability
            // change.
            UpdateVisibility();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing keeps the long-lived tracker adapter from holding this behavior and
            // its element alive.
            _trackerStatus.TrackerCapabilityChanged -= OnTrackerCapabilityChanged;
        }

        private void OnTrackerCapabilityChanged(TrackerCapability capability)
        {
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            var status = _trackerStatus;
            // Property changes raised before attach land here and are skipped; the call from
            // OnAttached applies them later.
            if (status == null || _disptacher == null)
            {
                return;
            }

            // Capability events may arrive off the UI thread, so the element is updated through
            // the dispatcher; the device check runs when the queued work executes, not when it was
            // scheduled.
            _disptacher.BeginInvoke(() =>
            {
                var element = AssociatedObject;
                if (element == null)
                {
                    return;
                }

                var visibility = status.TrackerStatus.Capability.IsEyeXDevice ? EyeXVisibility : DefaultVisibility;
                element.Visibility = visibility;
            });
        }
    }
}
