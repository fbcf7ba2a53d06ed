using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews.Code
{
    /// <summary>
    /// Base of the hand-drawn looking shapes: a single path, stroked with the border brush and
    /// filled with the background, whose lines wiggle a little off the straight line.
    /// </summary>
    public abstract class SketchBase : Control
    {
        private readonly Random _random = new Random();

        public static readonly DependencyProperty StrokeWidthProperty = DependencyProperty.Register("StrokeWidth", typeof(double), typeof(SketchBase),
            new FrameworkPropertyMetadata(2.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ExtensionLengthProperty = DependencyProperty.Register("ExtensionLength", typeof(double), typeof(SketchBase),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ExtensionVarianceProperty = DependencyProperty.Register("ExtensionVariance", typeof(double), typeof(SketchBase),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        protected SketchBase()
        {
            DrawPath = new Path();
            DrawPath.SetBinding(Shape.StrokeProperty, new Binding("BorderBrush") { Source = this });
            DrawPath.SetBinding(Shape.FillProperty, new Binding("Background") { Source = this });
            DrawPath.SetBinding(Shape.StrokeThicknessProperty, new Binding("StrokeWidth") { Source = this });
            AddVisualChild(DrawPath);
        }

        protected Path DrawPath { get; }

        /// <summary>The size the geometry was last built for.</summary>
        protected Size OldSize { get; set; }

        /// <summary>Set when the geometry must be rebuilt even if the size stays the same.</summary>
        protected bool IsDirty { get; set; }

        public double StrokeWidth
        {
            get { return (double)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        /// <summary>How far lines run on past a corner; 0 draws no extensions.</summary>
        public double ExtensionLength
        {
            get { return (double)GetValue(ExtensionLengthProperty); }
            set { SetValue(ExtensionLengthProperty, value); }
        }

        public double ExtensionVariance
        {
            get { return (double)GetValue(ExtensionVarianceProperty); }
            set { SetValue(ExtensionVarianceProperty, value); }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => DrawPath;

        /// <summary>
        /// Adds a line from p1 to p2 that bows sideways by up to the stroke width, as a bezier curve.
        /// </summary>
        protected void DrawSegment(Point p1, Point p2, PathGeometry geometry)
        {
            var along = p2 - p1;
            var normal = along.Length > 0 ? new Vector(-along.Y, along.X) / along.Length : new Vector();
            var control1 = p1 + along / 3 + normal * Wiggle();
            var control2 = p1 + along * 2 / 3 + normal * Wiggle();
            var figure = new PathFigure { StartPoint = p1, IsClosed = false };
            figure.Segments.Add(new BezierSegment(control1, control2, p2, true));
            geometry.Figures.Add(figure);
        }

        /// <summary>
        /// Runs the two edges that meet at the corner on past it, each by the extension length plus
        /// a random part of the variance.
        /// </summary>
        protected void DrawExtensions(Point corner, Point neighbour1, Point neighbour2, PathGeometry geometry)
        {
            foreach (var neighbour in new[] { neighbour1, neighbour2 })
            {
                var direction = corner - neighbour;
                if (direction.Length <= 0)
                {
                    continue;
                }

                direction.Normalize();
                var length = ExtensionLength + _random.NextDouble() * ExtensionVariance;
                DrawSegment(corner, corner + direction * length, geometry);
            }
        }

        /// <summary>
        /// Redraws every line of a flattened geometry as a wiggled segment.
        /// </summary>
        protected Geometry BuildWiggledGeometry(PathGeometry flattened)
        {
            var wiggled = new PathGeometry();
            foreach (var figure in flattened.Figures)
            {
                var points = new[] { figure.StartPoint }
                    .Concat(figure.Segments.SelectMany(s => s is PolyLineSegment poly ? poly.Points : s is LineSegment line ? new PointCollection { line.Point } : new PointCollection()))
                    .ToList();
                if (figure.IsClosed && points.Count > 1)
                {
                    points.Add(figure.StartPoint);
                }

                for (var i = 0; i + 1 < points.Count; i++)
                {
                    DrawSegment(points[i], points[i + 1], wiggled);
                }
            }

            return wiggled;
        }

        private double Wiggle() => (_random.NextDouble() * 2 - 1) * StrokeWidth;
    }
}
