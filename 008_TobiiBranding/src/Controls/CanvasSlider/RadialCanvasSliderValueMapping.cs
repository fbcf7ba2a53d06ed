/*
 * Maps slider values to angles and points on a circle, and back. A value becomes the angle
 * DegreesPerValueUnit * value + ZeroValueDegrees, with 0 degrees pointing right and positive
 * angles turning counterclockwise on screen. The circle has the given Radius and is centred in the
 * Width by Height area. GetValueForPoint inverts this for a pointer position, snapping to the
 * nearer end when the pointer lies outside the arc. As a Freezable with dependency properties, it
 * can be set and bound in XAML, and any property change raises MappingChanged.
 */
using Tobii.Branding.Utils;
using System;
using System.Windows;

namespace Tobii.Branding.Controls.CanvasSlider
{
    public class RadialCanvasSliderValueMapping : Freezable, ICanvasSliderValueMapping
    {
        /// <summary>
        /// Raised by the shared property callback after any of the five properties changes.
        /// </summary>
        public event EventHandler? MappingChanged;

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(RadialCanvasSliderValueMapping), new FrameworkPropertyMetadata(0.0d, OnMappingPropertyChanged));
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(RadialCanvasSliderValueMapping), new FrameworkPropertyMetadata(0.0d, OnMappingPropertyChanged));
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(RadialCanvasSliderValueMapping), new FrameworkPropertyMetadata(1.0d, OnMappingPropertyChanged));
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public static readonly DependencyProperty ZeroValueDegreesProperty = DependencyProperty.Register("ZeroValueDegrees", typeof(double), typeof(RadialCanvasSliderValueMapping), new FrameworkPropertyMetadata(0.0d, OnMappingPropertyChanged));
        public double ZeroValueDegrees
        {
            get { return (double)GetValue(ZeroValueDegreesProperty); }
            set { SetValue(ZeroValueDegreesProperty, value); }
        }

        public static readonly DependencyProperty DegreesPerValueUnitProperty = DependencyProperty.Register("DegreesPerValueUnit", typeof(double), typeof(RadialCanvasSliderValueMapping), new FrameworkPropertyMetadata(1.0d, OnMappingPropertyChanged));
        public double DegreesPerValueUnit
        {
            get { return (double)GetValue(DegreesPerValueUnitProperty); }
            set { SetValue(DegreesPerValueUnitProperty, value); }
        }

        public double GetDegreesForValue(double value)
        {
            return DegreesPerValueUnit * value + ZeroValueDegrees;
        }

        /// <summary>
        /// Half of Width and Height, so with Width 200 and Height 100 the centre is (100, 50).
        /// </summary>
        public Vector Center => new Vector(Width, Height) * 0.5d;

        public double GetValueForPoint(Point point, double minValue, double maxValue)
        {
            Vector pointAndCenterDifference = new Vector(point.X, point.Y) - Center;
            // Screen y grows downward, so the atan2 angle is negated to match the counterclockwise
            // angles used elsewhere. Example: a point straight above the centre gives atan2 of
            // -90, hence 90 degrees.
            double degrees = -(Math.Atan2(pointAndCenterDifference.Y, pointAndCenterDifference.X) * 180.0d / Math.PI);
            double minDegrees = GetDegreesForValue(minValue);
            double maxDegrees = GetDegreesForValue(maxValue);
            // Ordered so that a negative DegreesPerValueUnit, which makes minDegrees the larger,
            // still gives a valid range.
            double minDegreesAbsolute = Math.Min(minDegrees, maxDegrees);
            double maxDegreesAbsolute = Math.Max(minDegrees, maxDegrees);

            // The pointer angle moves by whole turns into the arc's range: first up until it
            // reaches the low end, then down while it exceeds the high end. Example: with range 0
            // to 270, a pointer at -45 goes to 315, then back to -45, so it falls outside.
            double shiftedDegrees = degrees;
            while(shiftedDegrees < minDegreesAbsolute)
            {
                shiftedDegrees += 360;
            }
            while(shiftedDegrees > maxDegreesAbsolute)
            {
                shiftedDegrees -= 360;
            }

            // Inside the range the value comes from reversing the angle formula, e.g. 90 degrees
            // with ZeroValueDegrees 0 and 1 degree per unit gives 90. A zero DegreesPerValueUnit
            // skips the division and yields 0, before MathExt.Clamp with the value bounds.
            if(shiftedDegrees >= minDegreesAbsolute && shiftedDegrees <= maxDegreesAbsolute)
            {
                return MathExt.Clamp(DegreesPerValueUnit != 0 ? (shiftedDegrees - ZeroValueDegrees)/DegreesPerValueUnit : 0, minValue, maxValue);
            }

            // On outside of arc, calculate minimum distance from either end and return the value for that point

            Vector minDegreesPoint = Center + Radius * new Vector(Math.Cos(minDegrees * Math.PI / 180), -Math.Sin(minDegrees * Math.PI / 180));
            Vector maxDegreesPoint = Center + Radius * new Vector(Math.Cos(maxDegrees * Math.PI / 180), -Math.Sin(maxDegrees * Math.PI / 180));
            // Squared distances are compared since only their order matters; the pointer goes to
            // the end it is closer to, with ties going to minValue.
            if((minDegreesPoint - new Vector(point.X, point.Y)).LengthSquared <= (maxDegreesPoint - new Vector(point.X, point.Y)).LengthSquared)
            {
                return minValue;
            }
            else
            {
                return maxValue;
            }
        }

        public Point GetPointForValue(double value, double minValue, double maxValue, bool ignoreMargins)
        {
            // Same angle formula as GetDegreesForValue, converted to radians; y is subtracted
            // because screen y grows downward.
            double degrees = (DegreesPerValueUnit * value + ZeroValueDegrees) * Math.PI / 180.0d;
            double x = Center.X + Radius * Math.Cos(degrees);
            double y = Center.Y - Radius * Math.Sin(degrees);
            return new Point(x, y);
        }

        /// <summary>
        /// Shared by all five properties; the type check guards the cast from DependencyObject.
        /// </summary>
        private static void OnMappingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RadialCanvasSliderValueMapping mapping)
            {
                mapping.MappingChanged?.Invoke(mapping, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Freezable requires this to create new instances, for example when the object is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new RadialCanvasSliderValueMapping();
        }
    }
}
