/*
 * Holds the settings of an angle range control as dependency properties: bounds of -180 to 180, a
 * lower and a higher value of -45 and 45, a label, a head view and two tooltips. When IsMirrored
 * is true, LowerValue is kept at the negation of HigherValue. That value is set at three points:
 * after each HigherValue change, when IsMirrored turns true, and on Loaded. Mirroring works one
 * way only, because no code copies LowerValue back into HigherValue. When IsMirrored is false, the
 * two values are fully independent.
 */
using System.Windows;
using System.Windows.Controls;

#pragma warning disable CS1591

namespace Tobii.GameHub.CustomControls.Components
{
    public partial class AngleLimitSetting : UserControl
    {
        /// <summary>
        /// Default -180, which with Maximum's default of 180 gives a bound span of 360.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum",
                typeof(double), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(-180.0));
        
        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }
        
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum",
                typeof(double), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(180.0));
        
        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Has no change callback, so setting it directly never updates HigherValue; while
        /// mirrored, the next HigherValue change or Loaded overwrites it.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register("LowerValue",
                typeof(double), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(-45.0));
        
        public double LowerValue
        {
            get => (double)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }
        
        /// <summary>
        /// Registered with OnHigherValueChanged so the lower value follows; for example, setting
        /// HigherValue to 30 while mirrored makes LowerValue -30.
        /// </summary>
        public static readonly DependencyProperty HigherValueProperty =
            DependencyProperty.Register("HigherValue",
                typeof(double), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(45.0, 
                    OnHigherValueChanged));
        
        public double HigherValue
        {
            get => (double)GetValue(HigherValueProperty);
            set => SetValue(HigherValueProperty, value);
        }

        /// <summary>
        /// Default false. Turning it on snaps LowerValue to -HigherValue at once; turning it off
        /// keeps both current values as they are.
        /// </summary>
        public static readonly DependencyProperty IsMirroredProperty =
            DependencyProperty.Register("IsMirrored",
                typeof(bool), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(false, 
                    OnIsMirroredChanged));
        
        public bool IsMirrored
        {
            get => (bool)GetValue(IsMirroredProperty);
            set => SetValue(IsMirroredProperty, value);
        }

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label",
                typeof(string), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(string.Empty));
        
        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Defaults to Top, unlike HeadImage, whose own HeadView defaults to Side.
        /// </summary>
        public static readonly DependencyProperty HeadViewProperty =
            DependencyProperty.Register("HeadView",
                typeof(HeadView), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(HeadView.Top));
        
        public HeadView HeadView
        {
            get => (HeadView)GetValue(HeadViewProperty);
            set => SetValue(HeadViewProperty, value);
        }

        /// <summary>
        /// Typed as object so a string or any element can serve as the tooltip content; null by
        /// default.
        /// </summary>
        public static readonly DependencyProperty LowerValueToolTipProperty =
            DependencyProperty.Register(nameof(LowerValueToolTip),
                typeof(object), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(null));
        
        public object LowerValueToolTip
        {
            get => GetValue(LowerValueToolTipProperty);
            set => SetValue(LowerValueToolTipProperty, value);
        }

        public static readonly DependencyProperty HigherValueToolTipProperty =
            DependencyProperty.Register(nameof(HigherValueToolTip),
                typeof(object), typeof(AngleLimitSetting),
                new FrameworkPropertyMetadata(null));
        
        public object HigherValueToolTip
        {
            get => GetValue(HigherValueToolTipProperty);
            set => SetValue(HigherValueToolTipProperty, value);
        }

        /// <summary>
        /// WPF calls this after HigherValue changes; by then control.HigherValue already holds the
        /// new value, so reading it instead of e.NewValue gives the same result.
        /// </summary>
        private static void OnHigherValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is AngleLimitSetting control) || !control.IsMirrored)
            {
                return;
            }

            // LowerValue has no callback, so this assignment cannot start a loop back into this
            // method.
            control.LowerValue = -control.HigherValue;
        }

        /// <summary>
        /// Runs for both true and false changes, but only acts when the new state is true; for
        /// example, HigherValue 60 gives LowerValue -60 at the moment mirroring is enabled.
        /// </summary>
        private static void OnIsMirroredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is AngleLimitSetting control) || !control.IsMirrored)
            {
                return;
            }

            control.LowerValue = -control.HigherValue;
        }

        public AngleLimitSetting()
        {
            InitializeComponent();
            // Neither callback fires when LowerValue itself changes, so a later binding or
            // attribute value on LowerValue could break the mirror; this handler applies it again.
            // Loaded can fire again each time the control is re-added to a visual tree.
            Loaded += (_, _) =>
            {
                // Ensure we're mirrored correctly once loaded
                if (IsMirrored)
                {
                    LowerValue = -HigherValue;
                }
            };
        }
    }
}
