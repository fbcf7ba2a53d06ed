/*
 * Holds the parameters of a two-sided sensitivity curve, with a start point, inflection point and
 * exponent for each side. From them it derives read-only LeftGraphWidth and RightGraphWidth, each
 * equal to GraphSize multiplied by one minus that side's start point. While IsMirrored is true,
 * the left start and inflection points copy the right ones. The copy happens on Loaded, on each
 * change to a right-side value and when mirroring is turned on. The exponents have no callbacks
 * and are never mirrored. LeftInflectionPoint has no callback of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.CustomControls.Components
{
    public partial class SensitivityCurve : UserControl
    {
        /// <summary>
        /// Changing GraphSize recomputes both widths at once.
        /// </summary>
        public static readonly DependencyProperty GraphSizeProperty =
            DependencyProperty.Register("GraphSize", typeof(double), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(200.0, OnGraphSizePropertyChanged));
        /// <summary>
        /// With the default 0, RightGraphWidth equals the full GraphSize. The callback also pushes
        /// the value to the left side when mirrored.
        /// </summary>
        public static readonly DependencyProperty RightStartPointProperty =
            DependencyProperty.Register("RightStartPoint", typeof(double), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(0.0, OnRightStartPointPropertyChanged));
        /// <summary>
        /// The callback only mirrors; inflection points do not affect either width.
        /// </summary>
        public static readonly DependencyProperty RightInflectionPointProperty =
            DependencyProperty.Register("RightInflectionPoint", typeof(double), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(0.5, OnRightInflectionPointPropertyChanged));
        /// <summary>
        /// This has no callback, so it is neither mirrored nor used in any width.
        /// </summary>
        public static readonly DependencyProperty RightExponentProperty =
            DependencyProperty.Register("RightExponent", typeof(double), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(0.5));
        /// <summary>
        /// The callback keeps LeftGraphWidth in step; it also runs when mirroring copies the right
        /// start point here.
        /// </summary>
        public static readonly DependencyProperty LeftStartPointProperty =
            DependencyProperty.Register("LeftStartPoint", typeof(double), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(0.0, OnLeftStartPointPropertyChanged));
        /// <summary>
        /// This has no callback, so it changes only when set directly or copied from the right
        /// side.
        /// </summary>
        public static readonly DependencyProperty LeftInflectionPointProperty =
            DependencyProperty.Register("LeftInflectionPoint", typeof(double), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(0.5));
        public static readonly DependencyProperty LeftExponentProperty =
            DependencyProperty.Register("LeftExponent", typeof(double), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(0.5));
        /// <summary>
        /// The callback only acts when this becomes true; turning it off leaves the left values as
        /// they are.
        /// </summary>
        public static readonly DependencyProperty IsMirroredProperty =
            DependencyProperty.Register("IsMirrored", typeof(bool), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(false, OnIsMirroredChanged));
        public static readonly DependencyProperty RightStartPointToolTipProperty =
            DependencyProperty.Register("RightStartPointToolTip", typeof(object), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty RightInflectionPointToolTipProperty =
            DependencyProperty.Register("RightInflectionPointToolTip", typeof(object), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty LeftStartPointToolTipProperty =
            DependencyProperty.Register("LeftStartPointToolTip", typeof(object), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty LeftInflectionPointToolTipProperty =
            DependencyProperty.Register("LeftInflectionPointToolTip", typeof(object), typeof(SensitivityCurve),
                                        new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Each width key stays private so only this class sets the widths. The default 200 matches
        /// the default GraphSize 200 multiplied by (1 - 0).
        /// </summary>
        private static readonly DependencyPropertyKey LeftGraphWidthPropertyKey =
            DependencyProperty.RegisterReadOnly("LeftGraphWidth", typeof(double), typeof(SensitivityCurve),
                                                new FrameworkPropertyMetadata(200.0));
        public static readonly DependencyProperty LeftGraphWidthProperty = LeftGraphWidthPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey RightGraphWidthPropertyKey =
            DependencyProperty.RegisterReadOnly("RightGraphWidth", typeof(double), typeof(SensitivityCurve),
                                                new FrameworkPropertyMetadata(200.0));
        public static readonly DependencyProperty RightGraphWidthProperty = RightGraphWidthPropertyKey.DependencyProperty;


        public SensitivityCurve()
        {
            InitializeComponent();

            // Reapplies mirroring after load for values set before IsMirrored took effect. WPF
            // raises callbacks only when a value actually changes, so LeftGraphWidth updates
            // through LeftStartPoint's callback only when the copied value differs.
            Loaded += (_, _) =>
            {
                if (IsMirrored)
                {
                    LeftStartPoint = RightStartPoint;
                    LeftInflectionPoint = RightInflectionPoint;
                }
            };
        }
        

        public double GraphSize
        {
            get => (double) GetValue(GraphSizeProperty);
            set => SetValue(GraphSizeProperty, value);
        }
        public double RightStartPoint
        {
            get => (double) GetValue(RightStartPointProperty);
            set => SetValue(RightStartPointProperty, value);
        }
        public double RightInflectionPoint
        {
            get => (double) GetValue(RightInflectionPointProperty);
            set => SetValue(RightInflectionPointProperty, value);
        }
        public double RightExponent
        {
            get => (double) GetValue(RightExponentProperty);
            set => SetValue(RightExponentProperty, value);
        }
        public double LeftStartPoint
        {
            get => (double) GetValue(LeftStartPointProperty);
            set => SetValue(LeftStartPointProperty, value);
        }
        public double LeftInflectionPoint
        {
            get => (double) GetValue(LeftInflectionPointProperty);
            set => SetValue(LeftInflectionPointProperty, value);
        }
        public double LeftExponent
        {
            get => (double) GetValue(LeftExponentProperty);
            set => SetValue(LeftExponentProperty, value);
        }
        public bool IsMirrored
        {
            get => (bool) GetValue(IsMirroredProperty);
            set => SetValue(IsMirroredProperty, value);
        }
        public object RightStartPointToolTip
        {
            get => GetValue(RightStartPointToolTipProperty);
            set => SetValue(RightStartPointToolTipProperty, value);
        }
        public object RightInflectionPointToolTip
        {
            get => GetValue(RightInflectionPointToolTipProperty);
            set => SetValue(RightInflectionPointToolTipProperty, value);
        }
        public object LeftStartPointToolTip
        {
            get => GetValue(LeftStartPointToolTipProperty);
            set => SetValue(LeftStartPointToolTipProperty, value);
        }
        public object LeftInflectionPointToolTip
        {
            get => GetValue(LeftInflectionPointToolTipProperty);
            set => SetValue(LeftInflectionPointToolTipProperty, value);
        }
        public double LeftGraphWidth
        {
            get => (double) GetValue(LeftGraphWidthProperty);
            private set => SetValue(LeftGraphWidthPropertyKey, value);
        }
        public double RightGraphWidth
        {
            get => (double) GetValue(RightGraphWidthProperty);
            private set => SetValue(RightGraphWidthPropertyKey, value);
        }

        
        /// <summary>
        /// Example: GraphSize 200 with LeftStartPoint 0.25 gives LeftGraphWidth 150, and
        /// RightStartPoint 0 gives RightGraphWidth 200. A start point of 1 gives width 0, and
        /// values above 1 give a negative width, because nothing clamps them.
        /// </summary>
        private static void OnGraphSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SensitivityCurve control)
            {
                control.LeftGraphWidth = control.GraphSize * (1 - control.LeftStartPoint);
                control.RightGraphWidth = control.GraphSize * (1 - control.RightStartPoint);
            }
        }
        /// <summary>
        /// When mirrored, copying to LeftStartPoint already runs its callback. The explicit
        /// LeftGraphWidth line sets the same value again, even if the copy changed nothing.
        /// </summary>
        private static void OnRightStartPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SensitivityCurve control)
            {
                if (control.IsMirrored)
                {
                    control.LeftStartPoint = control.RightStartPoint;
                    control.LeftGraphWidth = control.GraphSize * (1 - control.LeftStartPoint);
                }

                // The right width is recomputed whether or not mirroring is on.
                control.RightGraphWidth = control.GraphSize * (1 - control.RightStartPoint);
            }
        }
        /// <summary>
        /// Only mirroring needs handling here, since no width depends on the inflection point.
        /// </summary>
        private static void OnRightInflectionPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SensitivityCurve control && control.IsMirrored)
            {
                control.LeftInflectionPoint = control.RightInflectionPoint;
            }
        }
        /// <summary>
        /// Only the left width depends on this value; the right side is unaffected.
        /// </summary>
        private static void OnLeftStartPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SensitivityCurve control)
            {
                control.LeftGraphWidth = control.GraphSize * (1 - control.LeftStartPoint);
            }
        }
        /// <summary>
        /// Both left values are overwritten from the right side at the moment mirroring is turned
        /// on.
        /// </summary>
        private static void OnIsMirroredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is SensitivityCurve control && control.IsMirrored)
            {
                control.LeftStartPoint = control.RightStartPoint;
                control.LeftInflectionPoint = control.RightInflectionPoint;
            }
        }
    }
}
