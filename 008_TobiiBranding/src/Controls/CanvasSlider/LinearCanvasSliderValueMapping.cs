#nullable enable

using Tobii.Branding.Utils;
using System;
using System.Windows;

namespace Tobii.Branding.Controls.CanvasSlider
{
    /// <summary>
    /// A class that provides a linear geometry for <see cref="CanvasSlider"/> and
    /// logic that maps a point to a value in a linear manner if the point belongs
    /// to that geometry.
    /// </summary>
    public class LinearCanvasSliderValueMapping : Freezable, ICanvasSliderValueMapping
    {
        #region Public Events

        /// <inheritdoc />
        public event EventHandler? MappingChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Identifies the <see cref="Width"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(LinearCanvasSliderValueMapping),
                new FrameworkPropertyMetadata(0d, OnMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the width of the canvas.
        /// </summary>
        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Height"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(LinearCanvasSliderValueMapping),
                new FrameworkPropertyMetadata(0d, OnMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the height of the canvas.
        /// </summary>
        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="NormalizedStartPointX"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NormalizedStartPointXProperty =
            DependencyProperty.Register("NormalizedStartPointX", typeof(double), typeof(LinearCanvasSliderValueMapping),
                new FrameworkPropertyMetadata(0d, OnMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the normalized horizontal position of
        /// the starting point of the linear geometry.
        /// </summary>
        public double NormalizedStartPointX
        {
            get => (double)GetValue(NormalizedStartPointXProperty);
            set => SetValue(NormalizedStartPointXProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="NormalizedStartPointY"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NormalizedStartPointYProperty =
            DependencyProperty.Register("NormalizedStartPointY", typeof(double), typeof(LinearCanvasSliderValueMapping),
                new FrameworkPropertyMetadata(0d, OnMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the normalized vertical position of
        /// the starting point of the linear geometry.
        /// </summary>
        public double NormalizedStartPointY
        {
            get => (double)GetValue(NormalizedStartPointYProperty);
            set => SetValue(NormalizedStartPointYProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="NormalizedEndPointX"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NormalizedEndPointXProperty =
            DependencyProperty.Register("NormalizedEndPointX", typeof(double), typeof(LinearCanvasSliderValueMapping),
                new FrameworkPropertyMetadata(1d, OnMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the normalized horizontal position of
        /// the ending point of the linear geometry.
        /// </summary>
        public double NormalizedEndPointX
        {
            get => (double)GetValue(NormalizedEndPointXProperty);
            set => SetValue(NormalizedEndPointXProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="NormalizedEndPointY"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NormalizedEndPointYProperty =
            DependencyProperty.Register("NormalizedEndPointY", typeof(double), typeof(LinearCanvasSliderValueMapping),
                new FrameworkPropertyMetadata(0d, OnMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the normalized vertical position of
        /// the ending point of the linear geometry.
        /// </summary>
        public double NormalizedEndPointY
        {
            get => (double)GetValue(NormalizedEndPointYProperty);
            set => SetValue(NormalizedEndPointYProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="StartMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartMarginProperty =
            DependencyProperty.Register("StartMargin", typeof(double), typeof(LinearCanvasSliderValueMapping),
                new FrameworkPropertyMetadata(0d, OnMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the size of the additional margin of the
        /// starting point of the linear geometry.
        /// </summary>
        public double StartMargin
        {
            get => (double)GetValue(StartMarginProperty);
            set => SetValue(StartMarginProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="EndMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EndMarginProperty =
            DependencyProperty.Register("EndMargin", typeof(double), typeof(LinearCanvasSliderValueMapping),
                new FrameworkPropertyMetadata(0d, OnMappingPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating the size of the additional margin of the
        /// ending point of the linear geometry.
        /// </summary>
        public double EndMargin
        {
            get => (double)GetValue(EndMarginProperty);
            set => SetValue(EndMarginProperty, value);
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearCanvasSliderValueMapping"/> class.
        /// </summary>
        public LinearCanvasSliderValueMapping()
        {
        }

        #endregion Constructors

        #region ICanvasSliderValueMapping Implementation

        /// <inheritdoc />
        public double GetValueForPoint(Point point, double minValue, double maxValue)
        {
            // When the line is too short for its margins, every point maps to minValue.
            if (!TryGetLineSegmentPoints(false, out Vector start, out Vector end))
            {
                return minValue;
            }

            // The point is projected onto the line: t is the fraction of the way from start to
            // end, and is clamped so points past either end give the end values.
            Vector normal = new Vector(point.X, point.Y) - start;
            Vector tangent = end - start;
            // Example: start (0,0), end (100,0) and point (25,40) give t = 2500 / 10000 = 0.25, so
            // range 0 to 1 yields 0.25.
            double t = MathExt.Dot(tangent, normal) / MathExt.Dot(tangent, tangent);
            t = MathExt.Clamp(t, 0, 1);
            return MathExt.Lerp(t, minValue, maxValue);
        }

        /// <inheritdoc />
        public Point GetPointForValue(double value, double minValue, double maxValue, bool ignoreMargins)
        {
            // SafeRatio guards against a zero-width range, where Minimum equals Maximum.
            double t = MathExt.SafeRatio(value - minValue, maxValue - minValue);
            t = MathExt.Clamp(t, 0, 1);

            // Margins are applied unless ignoreMargins is set, so thumb positions lie inside the
            // margins while track ends do not.
            if (!TryGetLineSegmentPoints(ignoreMargins, out Vector start, out Vector end))
            {
                return new Point(0, 0);
            }

            return new Point(
                MathExt.Lerp(t, start.X, end.X),
                MathExt.Lerp(t, start.Y, end.Y));
        }

        #endregion ICanvasSliderValueMapping Implementation

        #region Protected Methods

        /// <inheritdoc />
        protected override Freezable CreateInstanceCore()
        {
            // Required by Freezable so WPF can clone or freeze the mapping; all state lives in
            // dependency properties, which Freezable copies.
            return new LinearCanvasSliderValueMapping();
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// The normalized end points are scaled by Width and Height to canvas units, then each end
        /// is pulled inward along the line by its margin.
        /// </summary>
        private bool TryGetLineSegmentPoints(bool ignoreMargins, out Vector start, out Vector end)
        {
            Vector vecStart =
                new Vector(Width * NormalizedStartPointX, Height * NormalizedStartPointY);

            Vector vecEnd =
                new Vector(Width * NormalizedEndPointX, Height * NormalizedEndPointY);

            double startMargin = ignoreMargins ? 0 : StartMargin;
            double endMargin = ignoreMargins ? 0 : EndMargin;

            // Update the resulting points for margins.
            Vector unit = vecEnd - vecStart;
            double len = unit.Length;

            // With equal ends, or margins that use up the whole length, no segment remains; this
            // check also keeps the division by len away from zero.
            if (len <= startMargin + endMargin)
            {
                // Not enough space left.
                start = new Vector();
                end = new Vector();
                return false;
            }

            // Example: a line from (0,0) to (100,0) with StartMargin 10 and EndMargin 20 gives a
            // segment from (10,0) to (80,0).
            start = vecStart + unit * startMargin / len;
            end = vecEnd - unit * endMargin / len;
            return true;
        }

        private static void OnMappingPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is LinearCanvasSliderValueMapping valueMapping)
            {
                valueMapping.MappingChanged?.Invoke(valueMapping, EventArgs.Empty);
            }
        }

        #endregion Private Methods
    }
}
