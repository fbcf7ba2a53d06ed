/*
 * Builds a sketch-style closed outline of an ellipse that fills the control. On each arrange pass
 * it spaces Segments points evenly around an ellipse inset by the stroke width. It then hands each
 * neighbouring pair of points, including the pair that wraps from last to first, to the inherited
 * DrawSegment with one shared PathGeometry, and assigns that geometry to DrawPath. The white
 * background and black border defaults apply to this type only.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews.Code
{
    public class SketchCircleUC : SketchBase
    {
        static SketchCircleUC()
        {
            // AffectsRender makes a change to Segments flag the control for re-rendering; the
            // default is 20 points.
            SegmentsProperty = DependencyProperty.Register("Segments", typeof(int), typeof(SketchCircleUC),
                new FrameworkPropertyMetadata(20, FrameworkPropertyMetadataOptions.AffectsRender));

            BackgroundProperty.OverrideMetadata(typeof(SketchCircleUC), new FrameworkPropertyMetadata(Brushes.White));
            BorderBrushProperty.OverrideMetadata(typeof(SketchCircleUC), new FrameworkPropertyMetadata(Brushes.Black));
        }

        public SketchCircleUC()
        {
        }

        public static readonly DependencyProperty SegmentsProperty;
        public int Segments
        {
            get { return (int)GetValue(SegmentsProperty); }
            set { SetValue(SegmentsProperty, value); }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var width = arrangeBounds.Width - StrokeWidth;
            var height = arrangeBounds.Height - StrokeWidth;
            // When the stroke is wider than the available space, no geometry is built and DrawPath
            // keeps its previous data.
            if (height < 0 || width < 0)
            {
                return base.ArrangeOverride(arrangeBounds);
            }

            var points = new List<Point>();

            // With 20 segments each step is π/10 (18°). If Segments is 0 the division gives
            // infinity rather than an exception, the loop below never runs, and an empty geometry
            // is assigned.
            var segmentAngle = 2 * Math.PI / Segments;

            var radiusH = width / 2; 
            var radiusV = height / 2; ;
            //Compute the position of each of the points on the ellipse

            for (var i = 0; i < Segments; ++i)
            {
                // Points are offset to the centre of the full bounds. With Width 100 and
                // StrokeWidth 4, radiusH is 48, so point 0 sits at x 98, half a stroke inside the
                // right edge.
                var p = new Point(radiusH * Math.Cos(i * segmentAngle) + arrangeBounds.Width / 2, radiusV * Math.Sin(i * segmentAngle) + arrangeBounds.Height / 2);
                points.Add(p);
            }

            var geometry = new PathGeometry();

            //Now draw the wiggled line between each of the points
            for (var i = 0; i < points.Count; ++i)
            {
                Point p1;
                Point p2;
                // The last point pairs with the first so the outline closes.
                if (i == points.Count - 1)
                {
                    //Close the path
                    p1 = new Point(points[i].X, points[i].Y);
                    p2 = new Point(points[0].X, points[0].Y);
                }
                else
                {
                    p1 = new Point(points[i].X , points[i].Y);
                    p2 = new Point(points[i + 1].X, points[i + 1].Y);
                }
                DrawSegment(p1, p2, geometry);
            }
            DrawPath.Data = geometry;

            return base.ArrangeOverride(arrangeBounds);
        }   
    }
}
