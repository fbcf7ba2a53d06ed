/*
 * Holds the settings of a control with two separate value ranges, left and right, as dependency
 * properties. Each range has its own minimum (0) and maximum (1), and each value defaults to 0.5.
 * Both values also have a tooltip. When IsMirrored is true, LeftValue is set to a copy of
 * RightValue, not its negation. The copy happens after each RightValue change, when IsMirrored
 * becomes true, and again on Loaded. Changes to LeftValue are never copied to RightValue.
 */
using System.Windows;
using System.Windows.Controls;

#pragma warning disable CS1591

namespace Tobii.GameHub.CustomControls.Components
{
    public partial class DualSliderSetting : UserControl
    {
        /// <summary>
        /// Each side has its own bounds, but mirroring copies the raw number, not the position
        /// within the range. For example, with a right range of 0 to 2 and RightValue 1, LeftValue
        /// becomes 1, which is the top of a default 0 to 1 left range.
        /// </summary>
        public static readonly DependencyProperty LeftMinimumProperty =
            DependencyProperty.Register(nameof(LeftMinimum),
                typeof(double), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(0.0));
        public double LeftMinimum
        {
            get => (double)GetValue(LeftMinimumProperty);
            set => SetValue(LeftMinimumProperty, value);
        }
        
        public static readonly DependencyProperty LeftMaximumProperty =
            DependencyProperty.Register(nameof(LeftMaximum),
                typeof(double), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(1.0));
        public double LeftMaximum
        {
            get => (double)GetValue(LeftMaximumProperty);
            set => SetValue(LeftMaximumProperty, value);
        }

        public static readonly DependencyProperty RightMinimumProperty =
            DependencyProperty.Register(nameof(RightMinimum),
                typeof(double), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(0.0));
        public double RightMinimum
        {
            get => (double)GetValue(RightMinimumProperty);
            set => SetValue(RightMinimumProperty, value);
        }
        
        public static readonly DependencyProperty RightMaximumProperty =
            DependencyProperty.Register(nameof(RightMaximum),
                typeof(double), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(1.0));
        public double RightMaximum
        {
            get => (double)GetValue(RightMaximumProperty);
            set => SetValue(RightMaximumProperty, value);
        }

        /// <summary>
        /// No change callback, so a direct change stays on the left side; while mirrored, the next
        /// RightValue change or Loaded overwrites it.
        /// </summary>
        public static readonly DependencyProperty LeftValueProperty =
            DependencyProperty.Register(nameof(LeftValue),
                typeof(double), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(0.5));
        public double LeftValue
        {
            get => (double)GetValue(LeftValueProperty);
            set => SetValue(LeftValueProperty, value);
        }
        
        /// <summary>
        /// Registered with OnRightValueChanged; for example, RightValue 0.8 while mirrored sets
        /// LeftValue to 0.8.
        /// </summary>
        public static readonly DependencyProperty RightValueProperty =
            DependencyProperty.Register(nameof(RightValue),
                typeof(double), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(0.5,
                    OnRightValueChanged));
        public double RightValue
        {
            get => (double)GetValue(RightValueProperty);
            set => SetValue(RightValueProperty, value);
        }

        /// <summary>
        /// Default false; enabling it copies the current RightValue into LeftValue, and disabling
        /// it leaves both values as they are.
        /// </summary>
        public static readonly DependencyProperty IsMirroredProperty =
            DependencyProperty.Register(nameof(IsMirrored),
                typeof(bool), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(false, 
                    OnIsMirroredChanged));
        public bool IsMirrored
        {
            get => (bool)GetValue(IsMirroredProperty);
            set => SetValue(IsMirroredProperty, value);
        }

        /// <summary>
        /// Typed as object so any string or element can be the tooltip; null unless set.
        /// </summary>
        public static readonly DependencyProperty LeftValueToolTipProperty =
            DependencyProperty.Register(nameof(LeftValueToolTip),
                typeof(object), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(null));
        public object LeftValueToolTip
        {
            get => GetValue(LeftValueToolTipProperty);
            set => SetValue(LeftValueToolTipProperty, value);
        }

        public static readonly DependencyProperty RightValueToolTipProperty =
            DependencyProperty.Register(nameof(RightValueToolTip),
                typeof(object), typeof(DualSliderSetting),
                new FrameworkPropertyMetadata(null));
        public object RightValueToolTip
        {
            get => GetValue(RightValueToolTipProperty);
            set => SetValue(RightValueToolTipProperty, value);
        }

        /// <summary>
        /// Reads control.RightValue, which already holds the new value when WPF calls this, and
        /// returns early when mirroring is off.
        /// </summary>
        private static void OnRightValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DualSliderSetting control) || !control.IsMirrored)
            {
                return;
            }
            
            // A plain copy, where AngleLimitSetting negates; LeftValue has no callback, so nothing
            // recurses.
            control.LeftValue = control.RightValue;
        }

        /// <summary>
        /// Fires on both transitions, but only the change to true does anything.
        /// </summary>
        private static void OnIsMirroredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DualSliderSetting control) || !control.IsMirrored)
            {
                return;
            }
            
            control.LeftValue = control.RightValue;
        }

        public DualSliderSetting()
        {
            InitializeComponent();
            // A binding or later assignment to LeftValue would not trigger any callback, so
            // mirroring is applied again once the control is loaded. This can happen more than
            // once if the control re-enters a visual tree.
            Loaded += (_, _) =>
            {
                // Ensure we're mirrored correctly once loaded
                if (IsMirrored)
                {
                    LeftValue = RightValue;
                }
            };
        }
    }
}
