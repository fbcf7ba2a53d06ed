/*
 * Shows a lower-to-higher band inside a Minimum-to-Maximum range and derives a read-only AreaRect
 * that places that band in the Area element's pixel space. AreaRect is recomputed on Loaded, on
 * SizeChanged, and whenever Minimum, Maximum, LowerValue or HigherValue changes. The static
 * CalculateRect does the math: it shifts the values so Minimum sits at zero, scales them to 0..1,
 * then multiplies by the area size. While IsMirrored is true, LowerValue is kept equal to the
 * negative of HigherValue. This is applied on Loaded, on each HigherValue change and when
 * mirroring is turned on.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.GameHub.CustomControls.Components
{
    public partial class PositionLimitSetting : UserControl
    {
        /// <summary>
        /// Minimum, Maximum and LowerValue share one callback that only recomputes AreaRect; the
        /// defaults give a -500..500 range with a -250..250 band.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(PositionLimitSetting), 
                                        new FrameworkPropertyMetadata(-500.0, OnAreaRectAffectingPropertyChanged));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(PositionLimitSetting), 
                                        new FrameworkPropertyMetadata(500.0, OnAreaRectAffectingPropertyChanged));
        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register("LowerValue", typeof(double), typeof(PositionLimitSetting), 
                                        new FrameworkPropertyMetadata(-250.0, OnAreaRectAffectingPropertyChanged));
        /// <summary>
        /// HigherValue has its own callback so mirroring can update LowerValue before the rect is
        /// recomputed.
        /// </summary>
        public static readonly DependencyProperty HigherValueProperty =
            DependencyProperty.Register("HigherValue", typeof(double), typeof(PositionLimitSetting), 
                                        new FrameworkPropertyMetadata(250.0, OnHigherValueChanged));
        /// <summary>
        /// Turning this on overwrites LowerValue with -HigherValue; there is no reverse link, so a
        /// direct LowerValue change while mirrored is not copied back.
        /// </summary>
        public static readonly DependencyProperty IsMirroredProperty =
            DependencyProperty.Register("IsMirrored", typeof(bool), typeof(PositionLimitSetting),
                                        new FrameworkPropertyMetadata(false, OnIsMirroredChanged));
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(PositionLimitSetting),
                                        new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty HeadViewProperty =
            DependencyProperty.Register("HeadView", typeof(HeadView), typeof(PositionLimitSetting),
                                        new FrameworkPropertyMetadata(HeadView.Top));
        public static readonly DependencyProperty LowerValueToolTipProperty =
            DependencyProperty.Register("LowerValueToolTip", typeof(object), typeof(PositionLimitSetting),
                                        new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty HigherValueToolTipProperty =
            DependencyProperty.Register("HigherValueToolTip", typeof(object), typeof(PositionLimitSetting),
                                        new FrameworkPropertyMetadata(null));
        /// <summary>
        /// The key stays private so only this class can set AreaRect; others read it through
        /// AreaRectProperty. It stays Rect.Empty until the first computation.
        /// </summary>
        private static readonly DependencyPropertyKey AreaRectPropertyKey =
            DependencyProperty.RegisterReadOnly("AreaRect", typeof(Rect), typeof(PositionLimitSetting),
                                                new FrameworkPropertyMetadata(Rect.Empty));
        public static readonly DependencyProperty AreaRectProperty = AreaRectPropertyKey.DependencyProperty;


        public PositionLimitSetting()
        {
            InitializeComponent();

            // Property callbacks that run before layout see Area.ActualWidth and ActualHeight as 0
            // and produce a zero-size rect, so Loaded recomputes with real sizes. It also
            // reapplies mirroring to values set before load.
            Loaded += (_, _) =>
            {
                if (IsMirrored)
                {
                    LowerValue = -HigherValue;
                }

                UpdateAreaRect();
            };
            SizeChanged += (_, _) =>
            {
                UpdateAreaRect();
            };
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
        public double LowerValue
        {
            get => (double) GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }
        public double HigherValue
        {
            get => (double) GetValue(HigherValueProperty);
            set => SetValue(HigherValueProperty, value);
        }
        public bool IsMirrored
        {
            get => (bool) GetValue(IsMirroredProperty);
            set => SetValue(IsMirroredProperty, value);
        }
        public string Label
        {
            get => (string) GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
        public HeadView HeadView
        {
            get => (HeadView) GetValue(HeadViewProperty);
            set => SetValue(HeadViewProperty, value);
        }
        public object LowerValueToolTip
        {
            get => GetValue(LowerValueToolTipProperty);
            set => SetValue(LowerValueToolTipProperty, value);
        }
        public object HigherValueToolTip
        {
            get => GetValue(HigherValueToolTipProperty);
            set => SetValue(HigherValueToolTipProperty, value);
        }
        public Rect AreaRect
        {
            get => (Rect) GetValue(AreaRectProperty);
            private set => SetValue(AreaRectPropertyKey, value);
        }

        
        /// <summary>
        /// Moves the range so it starts at zero; for example (-500, -250, 250, 500) becomes (0,
        /// 250, 750, 1000).
        /// </summary>
        private static (double min, double low, double high, double max) ShiftAllValuesSoMinIsAtZero(double min, double low, double high, double max)
        {
            var normalizedLow = low - min;
            var normalizedHigh = high - min;
            var normalizedMax = max - min;

            return (0, normalizedLow, normalizedHigh, normalizedMax);
        }
        /// <summary>
        /// Expects min already shifted to 0 and divides by max: (0, 250, 750, 1000) becomes (0,
        /// 0.25, 0.75, 1). If Minimum equals Maximum, max is 0 and double division gives infinity
        /// or NaN instead of throwing.
        /// </summary>
        private static (double min, double low, double high, double max) Normalize(double min, double low, double high, double max)
        {
            var normalizedLow = low / max;
            var normalizedHigh = high / max;

            return (0, normalizedLow, normalizedHigh, 1);
        }
        /// <summary>
        /// Public and static so the band geometry can be computed without a control instance. For a
        /// horizontal layout with areaWidth 400 and normalized band 0.25..0.75, x is 100 and width
        /// is 200, while y and height cover the whole area.
        /// </summary>
        public static (double x, double y, double width, double height) CalculateRect(
            double min, double low, double high, double max, 
            double areaWidth, double areaHeight, bool isHorizontalSliders)
        {
            // Each of the four shift calls returns the same tuple; together they just feed the
            // shifted values into Normalize.
            var normalized = Normalize(
                ShiftAllValuesSoMinIsAtZero(min, low, high, max).min,
                ShiftAllValuesSoMinIsAtZero(min, low, high, max).low,
                ShiftAllValuesSoMinIsAtZero(min, low, high, max).high,
                ShiftAllValuesSoMinIsAtZero(min, low, high, max).max
            );

            var x = areaWidth * normalized.low;
            var width = areaWidth * (normalized.high - normalized.low);
            // Both axes are computed here, and the branch below then overwrites the axis that must
            // span the full area.
            var y = areaHeight * (1 - normalized.low);
            var height = areaHeight * (normalized.high - normalized.low);

            // In horizontal mode the band runs along x and fills the height. Otherwise the band
            // runs along y and fills the width.
            if (isHorizontalSliders)
            {
                y = 0;
                height = areaHeight;
            }
            else
            {
                x = 0;
                width = areaWidth;
            }

            return (x, y, width, height);
        }


        /// <summary>
        /// Always asks for the horizontal layout, so only x and width vary with the values here.
        /// </summary>
        private void UpdateAreaRect()
        {
            var (x, y, width, height) = 
                CalculateRect(Minimum, LowerValue, HigherValue, Maximum, Area.ActualWidth, Area.ActualHeight, true);

            AreaRect = new Rect(x, y, width, height);
        }


        /// <summary>
        /// Shared by Minimum, Maximum and LowerValue; the type check guards against any other owner
        /// type.
        /// </summary>
        private static void OnAreaRectAffectingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PositionLimitSetting control)
            {
                control.UpdateAreaRect();
            }
        }
        /// <summary>
        /// Setting LowerValue here runs its own callback, which already recomputes the rect. The
        /// later call repeats it, which also covers mirroring being off. Example: HigherValue 300
        /// with mirroring on gives LowerValue -300.
        /// </summary>
        private static void OnHigherValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PositionLimitSetting control)
            {
                if (control.IsMirrored)
                {
                    control.LowerValue = -control.HigherValue;
                }

                control.UpdateAreaRect();
            }
        }
        /// <summary>
        /// Turning mirroring off leaves LowerValue at its last value; the rect is still recomputed.
        /// </summary>
        private static void OnIsMirroredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PositionLimitSetting control)
            {
                if (control.IsMirrored)
                {
                    control.LowerValue = -control.HigherValue;
                }

                control.UpdateAreaRect();
            }
        }
    }
}
