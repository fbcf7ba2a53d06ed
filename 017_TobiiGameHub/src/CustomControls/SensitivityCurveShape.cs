/*
 * Plots a sensitivity curve as a WPF shape. It asks the Tobii game integration API for up to 100
 * curve points built from the start point, inflection point and exponent properties, then joins
 * them with straight lines. Any property change invalidates the visual so the curve is
 * regenerated.
 */
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Tobii.GameIntegration.Net;

namespace Tobii.GameHub.CustomControls
{
    public class SensitivityCurveShape : Shape
    {
        public double StartPoint
        {
            get => (double)GetValue(StartPointProperty);
            set => SetValue(StartPointProperty, value);
        }

        public double InflectionPoint
        {
            get => (double)GetValue(InflectionPointProperty);
            set => SetValue(InflectionPointProperty, value);
        }

        public double Exponent
        {
            get => (double)GetValue(ExponentProperty);
            set => SetValue(ExponentProperty, value);
        }

        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(double), typeof(SensitivityCurveShape), new FrameworkPropertyMetadata((double)0, OnGeometryPropertyChanged));

        public static readonly DependencyProperty InflectionPointProperty =
            DependencyProperty.Register("InflectionPoint", typeof(double), typeof(SensitivityCurveShape), new FrameworkPropertyMetadata((double)0.5, OnGeometryPropertyChanged));

        public static readonly DependencyProperty ExponentProperty =
            DependencyProperty.Register("Exponent", typeof(double), typeof(SensitivityCurveShape), new FrameworkPropertyMetadata((double)3, OnGeometryPropertyChanged));

        protected override Geometry DefiningGeometry => GenerateGeometry();
        
        private static void OnGeometryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as SensitivityCurveShape;
            element?.InvalidateVisual();
        }

        private Geometry GenerateGeometry()
        {
            const int resolution = 100;

            // Limit is fixed at 1, so only the dead zone, S-curve midpoint and S-curve strength
            // vary with the bound properties.
            var axisSettings = new AxisSettings
            {
                SCurveStrengthNorm = { Value = (float) Exponent },
                SCurveMidPointNorm = { Value = (float) InflectionPoint },
                Limit = { Value = 1.0f },
                DeadZoneNorm = { Value = (float) StartPoint }
            };

            var curvePoints = new Vector2[resolution];
            var points = TobiiGameIntegrationApi.PlotCurvePoints(curvePoints, axisSettings);
            // Only the first entries of the buffer are kept, as many as the count PlotCurvePoints
            // returns.
            curvePoints = curvePoints.Take(points).ToArray();
            return new PathGeometry
            {
                Figures =
                {
                    new PathFigure
                    {
                        // No StartPoint is set on the figure, so it begins at (0,0) and the first
                        // line runs from the origin to the first curve point.
                        Segments = CreateCurveSegments(curvePoints)
                    }
                }
            };
        }

        /// <summary>
        /// Turns each point into a line segment with Y negated so larger values rise on screen.
        /// Fewer than two points produce an empty collection, leaving no visible curve.
        /// </summary>
        public static PathSegmentCollection CreateCurveSegments(Vector2[] points)
        {
            if (points.Length < 2)
            {
                return new PathSegmentCollection();
            }

            var segments = new PathSegmentCollection(points.Length);
            foreach (var point in points)
            {
                segments.Add(new LineSegment(new Point(point.X, -point.Y), true));
            }

            return segments;
        }
    }
}
