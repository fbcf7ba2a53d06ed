/*
 * Draws a sketch-style rectangle outline. Radius is kept between zero and half the control's Width
 * and Height. Any change to Radius, Width or Height marks the shape dirty, and ArrangeOverride
 * rebuilds the path only when the arranged size differs from the last one or the dirty flag is
 * set. Sharp rectangles are traced edge by edge through the inherited DrawSegment, with optional
 * corner extensions. Rounded ones are flattened into line segments and passed whole to
 * BuildWiggledGeometry. Either way the result becomes DrawPath's data.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.PrototypeViews.Code
{
    public class SketchRectangleUC : SketchBase
    {
        static SketchRectangleUC()
        {
            RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(SketchRectangleUC),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, null, CoerceRadiusValue));
            BackgroundProperty.OverrideMetadata(typeof(SketchRectangleUC), new FrameworkPropertyMetadata(Brushes.White));
            BorderBrushProperty.OverrideMetadata(typeof(SketchRectangleUC), new FrameworkPropertyMetadata(Brushes.Black));
        }

        public SketchRectangleUC()
        {
        }

        public static readonly DependencyProperty RadiusProperty;
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            // The setter clamps negatives to zero before the coerce callback applies the upper
            // limits.
            set { SetValue(RadiusProperty, Math.Max(value, 0.0)); }
        }

        /// <summary>
        /// Coerce callback: an unset (NaN) Width or Height imposes no limit. For example, Width 40,
        /// Height 30 and Radius 25 give min(25, 20) = 20, then min(20, 15) = 15. Values that are
        /// not doubles, or senders of another type, pass through unchanged.
        /// </summary>
        protected static object CoerceRadiusValue(DependencyObject sender, object value)
        {
            var square = sender as SketchRectangleUC;
            if (value is double && square != null)
            {
                if (!double.IsNaN(square.Width))
                {
                    value = Math.Min((double)value, square.Width / 2);
                }
                if (!double.IsNaN(square.Height))
                {
                    value = Math.Min((double)value, square.Height / 2);
                }
                value = Math.Max((double)value, 0.0);
            }
            return value;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Width and Height changes matter here because they alter the coerce limits.
            if (e.Property != RadiusProperty && e.Property != WidthProperty && e.Property != HeightProperty)
                return;

            // Re-coercion clamps Radius against the new Width or Height. IsDirty forces the next
            // arrange to rebuild even when the arranged size is unchanged.
            CoerceValue(RadiusProperty);
            IsDirty = true;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Caching by size and dirty flag avoids rebuilding the geometry on every layout pass.
            if (OldSize != arrangeBounds || IsDirty)
            {
                OldSize = arrangeBounds;
                IsDirty = false;

                DrawPath.Stroke = BorderBrush;
                DrawPath.StrokeThickness = StrokeWidth;
                DrawPath.StrokeStartLineCap = PenLineCap.Round;
                DrawPath.StrokeEndLineCap = PenLineCap.Round;
                DrawPath.StrokeLineJoin = PenLineJoin.Round;
                DrawPath.StrokeThickness = 0;
                ClipToBounds = false;
                DrawPath.ClipToBounds = false;

                if (Radius == 0) //only wiggle sharp corners
                {
                    // Both dimensions are clamped at zero, so an oversized stroke yields a
                    // zero-sized rectangle instead of a negative one.
                    double width = arrangeBounds.Width - StrokeWidth;
                    double height = Math.Max(arrangeBounds.Height - StrokeWidth, 0);
                    double extraTrim = Math.Max(width, 0);

                    // The rectangle is inset by half a stroke. With 100×50 bounds and StrokeWidth
                    // 4 it sits at (2,2) and is 96×46, so p1 is (98,2) and p11 is (98,48).
                    var rectangleBounds = new Rect(StrokeWidth / 2, StrokeWidth / 2, extraTrim, height);

                    var geometry = new PathGeometry();

                    //implicit corner coordinates
                    Point p0 = new Point(rectangleBounds.Left, rectangleBounds.Top);
                    Point p1 = new Point(rectangleBounds.Left + extraTrim, rectangleBounds.Top);
                    Point p11 = new Point(rectangleBounds.Left + extraTrim, rectangleBounds.Top + height);
                    Point p10 = new Point(rectangleBounds.Left, rectangleBounds.Top + height);

                    //Draw wiggle paths along the rectangle edges
                    DrawSegment(p0, p1, geometry);
                    DrawSegment(p1, p11, geometry);
                    DrawSegment(p11, p10, geometry);
                    DrawSegment(p10, p0, geometry);

                    //draw wiggle profiles at each corner (if requested)
                    var extLength = ExtensionLength + ExtensionVariance;
                    // Corner extensions are drawn only when the combined length and variance is
                    // positive.
                    if (extLength > 0)
                    {
                        // Each call passes a corner followed by its two adjacent corners.
                        DrawExtensions(p0, p10, p1, geometry);
                        DrawExtensions(p1, p0, p11, geometry);
                        DrawExtensions(p11, p1, p10, geometry);
                        DrawExtensions(p10, p11, p0, geometry);
                    }

                    DrawPath.Data = geometry;
                }
                else //wiggle any shape
                {
                    // The rounded rectangle uses the same half-stroke inset and zero clamping.
                    // Flattening turns its arcs into straight segments before they are wiggled.
                    DrawPath.Data = BuildWiggledGeometry(new RectangleGeometry(new Rect(StrokeWidth / 2, StrokeWidth / 2, Math.Max(arrangeBounds.Width - StrokeWidth, 0), Math.Max(arrangeBounds.Height - StrokeWidth, 0)), Radius, Radius).GetFlattenedPathGeometry());
                }
            }
            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
