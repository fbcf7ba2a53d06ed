/*
 * Pushes four dependency properties onto named child elements. StartAngle and EndAngle become arc
 * angles on InnerArc and InnerArcSegment. HeadImageVersion chooses which of two head images is
 * visible, and ArcColor sets brushes on both arc elements. Each change callback writes straight to
 * the elements, so they change only when a property value changes. The registered defaults (0.0,
 * TopView, default(Color)) never run a callback. Each angle callback reads the other angle
 * property to treat the case where both ends sit at 180 or -180.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.CustomControls.Design
{
    /// <summary>
    /// A control for visualizing a fake head with yaw angle and head orientation
    /// </summary>
    public partial class Head2D
    {
        /// <summary>
        /// Each new value is converted and copied to both arc elements by OnStartAngleChanged.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle",
            typeof (double), typeof (Head2D), new PropertyMetadata(0.0, OnStartAngleChanged));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle",
            typeof (double), typeof (Head2D), new PropertyMetadata(0.0, OnEndAngleChanged));

        /// <summary>
        /// A default of TopView does not run the callback, so the images keep whatever visibility
        /// the markup gives them until the value changes.
        /// </summary>
        public static readonly DependencyProperty HeadImageVersionProperty = DependencyProperty.Register(
            "HeadImageVersion",
            typeof (HeadVersion), typeof (Head2D), new PropertyMetadata(HeadVersion.TopView, OnHeadImageVersionChanged));

        public static readonly DependencyProperty ArcColorProperty = DependencyProperty.Register(
            "ArcColor",
            typeof (Color), typeof (Head2D), new PropertyMetadata(default(Color), OnArcColorChanged));

        public Head2D()
        {
            InitializeComponent();
        }

        public double StartAngle
        {
            get { return (double) GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        // Called when the value of the StartAngle dependency property is changed.
        private static void OnStartAngleChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var head = dependencyObject as Head2D;
            if (head == null)
            {
                return;
            }
            var newValue = (double) dependencyPropertyChangedEventArgs.NewValue;

            // Both 180 and -180 convert to 270 below. When the end is at -180, moving a start of
            // ±180 to ±179.99 keeps the start at 270.01 or 269.99 instead of exactly on the end's
            // 270. The check uses EndAngle's value at this moment and is not redone if EndAngle
            // changes later, so set order affects the result.
            var isFacingDown = Math.Abs(head.EndAngle + 180) < 0.01;
            var isStartClose = Math.Abs(newValue - 180) < 0.01;
            var isStartFar = Math.Abs(newValue + 180) < 0.01;

            if (isFacingDown)
            {
                if (isStartClose)
                {
                    newValue = 179.99;
                }

                if (isStartFar)
                {
                    newValue = -179.99;
                }
            }

            // Negates the angle and adds 90, wrapping by 360; inputs in [-180, 180] land in [0,
            // 360). For example 0 gives 90, 90 gives 0, -90 gives 180, 180 and -180 give 270, and
            // 179.99 gives 270.01.
            var startAngle = (360 - newValue + 90)%360;

            // Both elements get the same angle so they stay aligned.
            head.InnerArc.StartAngle = startAngle;
            head.InnerArcSegment.StartAngle = startAngle;
        }

        public double EndAngle
        {
            get { return (double) GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        // Called when the value of the EndAngle dependency property is changed.
        private static void OnEndAngleChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var head = dependencyObject as Head2D;
            if (head == null)
            {
                return;
            }
            var newValue = (double) dependencyPropertyChangedEventArgs.NewValue;

            // Mirrors the start callback but tests StartAngle against 180. With the start at 180,
            // an end of -180 becomes -179.99 (269.99) and an end of 180 becomes 179.99 (270.01).
            var isFacingDown = Math.Abs(head.StartAngle - 180) < 0.01;
            var isEndFar = Math.Abs(newValue + 180) < 0.01;
            var isEndClose = Math.Abs(newValue - 180) < 0.01;

            if (isFacingDown)
            {
                if (isEndFar)
                {
                    newValue = -179.99;
                }

                if (isEndClose)
                {
                    newValue = 179.99;
                }
            }

            // Same conversion as for the start angle: for example an end of 45 gives 45, and -45
            // gives 135.
            var endAngle = (360 - newValue + 90)%360;

            head.InnerArc.EndAngle = endAngle;
            head.InnerArcSegment.EndAngle = endAngle;
        }

        public HeadVersion HeadImageVersion
        {
            get { return (HeadVersion) GetValue(HeadImageVersionProperty); }
            set { SetValue(HeadImageVersionProperty, value); }
        }

        // Called when the value of the HeadImageVersion dependency property is changed.
        private static void OnHeadImageVersionChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var view = dependencyObject as Head2D;
            if (view == null)
            {
                return;
            }
            var newValue = (HeadVersion) dependencyPropertyChangedEventArgs.NewValue;

            // Any value other than RightView, including TopView, shows the top image and hides the
            // right one.
            if (newValue == HeadVersion.RightView)
            {
                view.HeadTopImage.Visibility = Visibility.Hidden;
                view.HeadRightImage.Visibility = Visibility.Visible;
            }
            else
            {
                view.HeadTopImage.Visibility = Visibility.Visible;
                view.HeadRightImage.Visibility = Visibility.Hidden;
            }
        }

        public Color ArcColor
        {
            get { return (Color) GetValue(ArcColorProperty); }
            set { SetValue(ArcColorProperty, value); }
        }

        // Called when the value of the ArcColor dependency property is changed.
        private static void OnArcColorChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var view = dependencyObject as Head2D;
            if (view == null)
            {
                return;
            }
            // The same color is wrapped in three separate brushes, and InnerArcSegment gets it as
            // both stroke and fill.
            view.InnerArc.Stroke = new SolidColorBrush(((Color) dependencyPropertyChangedEventArgs.NewValue));
            view.InnerArcSegment.Stroke = new SolidColorBrush(((Color) dependencyPropertyChangedEventArgs.NewValue));
            view.InnerArcSegment.Fill = new SolidColorBrush(((Color) dependencyPropertyChangedEventArgs.NewValue));
        }
    }
}
