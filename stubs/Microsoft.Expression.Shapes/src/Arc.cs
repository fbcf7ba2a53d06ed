// Stand-in for the Blend drawing shapes: Arc (an elliptical arc between two angles).
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// Draws the part of the ellipse filling its bounds from StartAngle to EndAngle, in degrees
    /// clockwise from the top.
    /// </summary>
    public sealed class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsArrange));

        private Size _size;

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

        protected override Size MeasureOverride(Size constraint)
        {
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width,
                double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _size = finalSize;
            base.ArrangeOverride(finalSize);
            return finalSize;
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                var inset = StrokeThickness / 2;
                var radiusX = Math.Max(0, _size.Width / 2 - inset);
                var radiusY = Math.Max(0, _size.Height / 2 - inset);
                if (radiusX <= 0 || radiusY <= 0)
                {
                    return Geometry.Empty;
                }

                var center = new Point(_size.Width / 2, _size.Height / 2);
                var sweep = EndAngle - StartAngle;
                if (Math.Abs(sweep) >= 360)
                {
                    return new EllipseGeometry(center, radiusX, radiusY);
                }

                Point PointAt(double degrees)
                {
                    var radians = degrees * Math.PI / 180;
                    return new Point(center.X + radiusX * Math.Sin(radians), center.Y - radiusY * Math.Cos(radians));
                }

                // This stub draws only a stroked curve. The Microsoft.Expression.Shapes Arc also
                // has ArcThickness, which draws a filled band.
                var figure = new PathFigure { StartPoint = PointAt(StartAngle), IsClosed = false };
                figure.Segments.Add(new ArcSegment(PointAt(EndAngle), new Size(radiusX, radiusY), 0,
                    Math.Abs(sweep) > 180, sweep >= 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }
    }
}
