/*
 * Builds the drawn shapes for a slider whose track is a circular arc. UpdateGeometry turns
 * minimum, value and maximum into angles and points through a RadialCanvasSliderValueMapping. It
 * then produces one arc for the whole track, and one each for the stretches on either side of the
 * value. The private overload reuses a geometry of the right shape by changing it in place. It
 * switches to an EllipseGeometry when a span covers a full turn.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Tobii.Branding.Controls.CanvasSlider
{
    public class RadialCanvasSliderGeometryProvider : BaseCanvasSliderGeometryProvider
    {
        public override void UpdateGeometry(ICanvasSliderValueMapping mapping, double minimum, double maximum, double value)
        {
            RadialCanvasSliderValueMapping? internalMapping = mapping as RadialCanvasSliderValueMapping;
            // Any other mapping type leaves all three geometries null, so nothing is drawn.
            if (internalMapping == null)
            {
                TrackGeometry = null;
                DecreaseRepeatButtonGeometry = null;
                IncreaseRepeatButtonGeometry = null;
                return;
            }

            // Get degrees

            double minimumDegrees = internalMapping.GetDegreesForValue(minimum);
            // The angles decide each span's size and large-arc flag, while the points below are
            // where the arcs start and end.
            double valueDegrees = internalMapping.GetDegreesForValue(value);
            double maximumDegrees = internalMapping.GetDegreesForValue(maximum);

            // Get points

            Point minimumPoint = internalMapping.GetPointForValue(minimum, minimum, maximum, true);
            Point valuePoint = internalMapping.GetPointForValue(value, minimum, maximum, true);
            Point maximumPoint = internalMapping.GetPointForValue(maximum, minimum, maximum, true);

            // Update geometries

            TrackGeometry = UpdateGeometry(TrackGeometry, internalMapping, minimumDegrees, maximumDegrees, minimumPoint, maximumPoint);

            // IsInverted swaps which stretch each button covers: the decrease part then runs from
            // value to maximum and the increase part from minimum to value.
            if (IsInverted)
            {
                DecreaseRepeatButtonGeometry = UpdateGeometry(DecreaseRepeatButtonGeometry, internalMapping, valueDegrees, maximumDegrees, valuePoint, maximumPoint);
                IncreaseRepeatButtonGeometry = UpdateGeometry(IncreaseRepeatButtonGeometry, internalMapping, minimumDegrees, valueDegrees, minimumPoint, valuePoint);
            }
            else
            {
                DecreaseRepeatButtonGeometry = UpdateGeometry(DecreaseRepeatButtonGeometry, internalMapping, minimumDegrees, valueDegrees, minimumPoint, valuePoint);
                IncreaseRepeatButtonGeometry = UpdateGeometry(IncreaseRepeatButtonGeometry, internalMapping, valueDegrees, maximumDegrees, valuePoint, maximumPoint);
            }
        }

        private Geometry? UpdateGeometry(Geometry? previousGeometry, RadialCanvasSliderValueMapping mapping, double startDegrees, double endDegrees, Point startPoint, Point endPoint)
        {
            // An arc whose end point coincides with its start draws nothing, so a span within
            // 0.0001 degrees of 360 or beyond is drawn as a full circle instead. Example: minimum
            // 0, maximum 100 and DegreesPerValueUnit 3.6 give a 360-degree track, hence an
            // ellipse.
            if (Math.Abs(endDegrees - startDegrees) > (360.0d - 0.0001d)) // Full circle
            {
                EllipseGeometry geometry = (previousGeometry as EllipseGeometry) ?? new EllipseGeometry();
                geometry.Center = new Point(mapping.Center.X, mapping.Center.Y);
                geometry.RadiusX = mapping.Radius;
                geometry.RadiusY = mapping.Radius;
                return geometry;
            }
            else
            {
                // Spans of 180 degrees or more need the large-arc flag; otherwise ArcSegment takes
                // the shorter of the two arcs between the points. Example: 0 to 270 degrees is
                // large, 0 to 90 is not.
                bool isLargeArc = Math.Abs(endDegrees - startDegrees) >= 180.0d;
                // Positive angles turn counterclockwise on screen because the mapping negates the
                // sine for y, so a negative DegreesPerValueUnit makes the arc sweep clockwise.
                SweepDirection sweepDirection = mapping.DegreesPerValueUnit < 0.0d ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                // A previous geometry that is exactly one figure holding one ArcSegment is updated
                // in place rather than reallocated on every value change.
                if (previousGeometry is PathGeometry internalGeometry && 
                    internalGeometry.Figures.Count == 1 && 
                    internalGeometry.Figures[0] is PathFigure figure && 
                    figure.Segments.Count == 1 && 
                    figure.Segments[0] is ArcSegment segment)
                {
                    figure.StartPoint = startPoint;
                    segment.Point = endPoint;
                    segment.Size = new Size(mapping.Radius, mapping.Radius);
                    segment.IsLargeArc = isLargeArc;
                    segment.SweepDirection = sweepDirection;
                    return previousGeometry;
                }
                else
                {
                    // Otherwise, for example when the previous geometry was an ellipse or null, a
                    // new open, stroked single-arc figure is built.
                    PathGeometry geometry = new PathGeometry();
                    geometry.Figures.Add(
                        new PathFigure(
                            startPoint,
                            new ArcSegment[]
                            {
                                new ArcSegment(endPoint, new Size(mapping.Radius, mapping.Radius), 0.0d, isLargeArc, sweepDirection, true)
                            },
                            false
                            )
                        );
                    geometry.FillRule = FillRule.EvenOdd;
                    geometry.Transform = null;
                    return geometry;
                }
            }
        }
    }
}
