/*
 * Draws a pie slice, or a full circle, as a WPF shape whose geometry is rebuilt from dependency
 * properties. Each property change triggers a redraw. DefiningGeometry maps the start and end
 * angles through AngleScale and AngleOffset, converts them to radians and builds a closed
 * arc-and-line path from the center.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Tobii.GameHub.CustomControls
{
    public class PieShape : Shape
    {
        public double CenterX
        {
            get => (double)GetValue(CenterXProperty);
            set => SetValue(CenterXProperty, value);
        }

        public double CenterY
        {
            get => (double)GetValue(CenterYProperty);
            set => SetValue(CenterYProperty, value);
        }

        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        public double StartAngle
        {
            get => (double)GetValue(StartAngleProperty);
            set => SetValue(StartAngleProperty, value);
        }

        public double EndAngle
        {
            get => (double)GetValue(EndAngleProperty);
            set => SetValue(EndAngleProperty, value);
        }

        public double AngleOffset
        {
            get => (double)GetValue(AngleOffsetProperty);
            set => SetValue(AngleOffsetProperty, value);
        }

        public double AngleScale
        {
            get => (double)GetValue(AngleScaleProperty);
            set => SetValue(AngleScaleProperty, value);
        }

        /// <summary>
        /// None of these registrations set AffectsRender, so the shared change callback is what
        /// forces a redraw.
        /// </summary>
        public static readonly DependencyProperty CenterXProperty =
            DependencyProperty.Register("CenterX", typeof(double), typeof(PieShape), new FrameworkPropertyMetadata((double)0, OnGeometryAffectingPropertyChanged));

        public static readonly DependencyProperty CenterYProperty =
            DependencyProperty.Register("CenterY", typeof(double), typeof(PieShape), new FrameworkPropertyMetadata((double)0, OnGeometryAffectingPropertyChanged));

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(PieShape), new FrameworkPropertyMetadata((double)1, OnGeometryAffectingPropertyChanged));

        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(PieShape), new FrameworkPropertyMetadata((double)0, OnGeometryAffectingPropertyChanged));

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(PieShape), new FrameworkPropertyMetadata((double)0, OnGeometryAffectingPropertyChanged));

        public static readonly DependencyProperty AngleOffsetProperty =
            DependencyProperty.Register("AngleOffset", typeof(double), typeof(PieShape), new FrameworkPropertyMetadata((double)0, OnGeometryAffectingPropertyChanged));

        public static readonly DependencyProperty AngleScaleProperty =
            DependencyProperty.Register("AngleScale", typeof(double), typeof(PieShape), new FrameworkPropertyMetadata((double)1, OnGeometryAffectingPropertyChanged));

        protected override Geometry DefiningGeometry
        {
            get
            {
                double angle1 = StartAngle;
                double angle2 = EndAngle;
                double scale = AngleScale;
                double offset = AngleOffset;

                // Scale is applied before offset: StartAngle 0, EndAngle 0.25, AngleScale 360 and
                // AngleOffset 90 give 90 and 180 degrees.
                angle1 *= scale;
                angle2 *= scale;
                angle1 += offset;
                angle2 += offset;

                // Convert angles to radians
                angle1 *= Math.PI / 180;
                angle2 *= Math.PI / 180;

                double delta = Math.Abs(angle2 - angle1);
                // Angles grow counterclockwise on screen because the Y component is negated below,
                // so an increasing angle sweeps counterclockwise.
                SweepDirection sweep = angle2 > angle1 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

                // No arc, draw ellipse instead
                if (delta >= Math.PI * 2 - 0.001)
                {
                    // A sweep within 0.001 radians of a full turn, or beyond it, would start and
                    // end at nearly the same point, so it is drawn as a full circle instead of an
                    // arc.
                    return new EllipseGeometry(new Rect(CenterX - Radius, CenterY - Radius, Radius * 2, Radius * 2));
                }

                Point center = new Point(CenterX, CenterY);
                // Y is negated because WPF's Y axis points down. With center (50,50), Radius 10
                // and angles 0 and 90 degrees, start is (60,50) and end is (50,40), directly above
                // the center.
                Point start = center + new Vector(Math.Cos(angle1), -Math.Sin(angle1)) * Radius;
                Point end = center + new Vector(Math.Cos(angle2), -Math.Sin(angle2)) * Radius;

                // ArcSegment needs the large-arc flag to choose between the two arcs joining the
                // same points; sweeps of 180 degrees or more take the longer one.
                bool isLargeArc = delta >= Math.PI;
                var pathSegments = new List<PathSegment>(3)
                {
                    new ArcSegment(end, new Size(Radius, Radius), 0, isLargeArc, sweep, true),
                    new LineSegment(center, true)
                };

                // The figure starts on the rim, arcs to the end point, runs a line back to the
                // center and is closed back to the start, forming the wedge. With equal start and
                // end angles, as with the defaults, the wedge is empty.
                var pathFigure = new PathFigure(start, pathSegments, true);

                return new PathGeometry(new[] { pathFigure }, FillRule.EvenOdd, null);
            }
        }

        /// <summary>
        /// Redraws the shape after any geometry property changes; nothing happens if the sender is
        /// not a PieShape.
        /// </summary>
        private static void OnGeometryAffectingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as PieShape;
            element?.InvalidateVisual();
        }
    }
}
