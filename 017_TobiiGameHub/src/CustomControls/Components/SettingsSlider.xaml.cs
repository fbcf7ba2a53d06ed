/*
 * Provides a settings row with a slider. It exposes header, description, value text, value,
 * tooltip, trailing text, and range and step settings as dependency properties that its markup and
 * callers can bind. The class runs no callbacks and derives nothing; every value passes straight
 * through GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.CustomControls.Components
{
    public partial class SettingsSlider : UserControl
    {
        /// <summary>
        /// Registrations without metadata take WPF defaults, which are null for the strings and 0.0
        /// for Value.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(SettingsSlider));
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(SettingsSlider));
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register("ValueText", typeof(string), typeof(SettingsSlider));
        /// <summary>
        /// This is registered without BindsTwoWayByDefault, so a binding to Value from outside is
        /// one-way unless it states Mode=TwoWay. This class does not clamp Value to Minimum and
        /// Maximum.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(SettingsSlider));
        /// <summary>
        /// Stored as a string, unlike the object-typed tooltip properties of the other controls
        /// here.
        /// </summary>
        public static readonly DependencyProperty ValueTooltipProperty =
            DependencyProperty.Register("ValueTooltip", typeof(string), typeof(SettingsSlider));
        public static readonly DependencyProperty TrailingTextProperty =
            DependencyProperty.Register("TrailingText", typeof(string), typeof(SettingsSlider));
        /// <summary>
        /// Defaults give a 0..100 range; nothing here enforces Minimum &lt;= Maximum.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(SettingsSlider), new FrameworkPropertyMetadata(0.0));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(SettingsSlider), new FrameworkPropertyMetadata(100.0));
        /// <summary>
        /// Defaults give steps of 1 for SmallChange and 10 for LargeChange. Neither is validated,
        /// so 0 or negative values are stored as given.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty =
            DependencyProperty.Register("SmallChange", typeof(double), typeof(SettingsSlider), new FrameworkPropertyMetadata(1.0));
        public static readonly DependencyProperty LargeChangeProperty =
            DependencyProperty.Register("LargeChange", typeof(double), typeof(SettingsSlider), new FrameworkPropertyMetadata(10.0));


        public SettingsSlider()
        {
            InitializeComponent();
        }
        
        
        public string Header
        {
            get => (string) GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        public string Description
        {
            get => (string) GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }
        public string ValueText
        {
            get => (string) GetValue(ValueTextProperty);
            set => SetValue(ValueTextProperty, value);
        }
        public double Value
        {
            get => (double) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public string ValueTooltip
        {
            get => (string) GetValue(ValueTooltipProperty);
            set => SetValue(ValueTooltipProperty, value);
        }
        public string TrailingText
        {
            get => (string) GetValue(TrailingTextProperty);
            set => SetValue(TrailingTextProperty, value);
        }
        public double Minimum
        {
            get => (double) GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }
        public double Maximum
        {
            get => (double) GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
        public double SmallChange
        {
            get => (double) GetValue(SmallChangeProperty);
            set => SetValue(SmallChangeProperty, value);
        }
        public double LargeChange
        {
            get => (double) GetValue(LargeChangeProperty);
            set => SetValue(LargeChangeProperty, value);
        }
    }
}
