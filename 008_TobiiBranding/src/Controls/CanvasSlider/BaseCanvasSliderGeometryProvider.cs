using System.Windows;
using System.Windows.Media;

namespace Tobii.Branding.Controls.CanvasSlider
{
    /// <summary>
    /// Holds the geometries a provider computes as dependency properties, so a template bound to
    /// them redraws when a provider replaces or clears one.
    /// </summary>
    public abstract class BaseCanvasSliderGeometryProvider : DependencyObject, ICanvasSliderGeometryProvider
    {
        /// <summary>
        /// No default value is registered, so the geometries stay null until a provider sets them.
        /// </summary>
        public static readonly DependencyProperty TrackGeometryProperty =
            DependencyProperty.Register("TrackGeometry", typeof(Geometry), typeof(BaseCanvasSliderGeometryProvider));

        public static readonly DependencyProperty DecreaseRepeatButtonGeometryProperty =
            DependencyProperty.Register("DecreaseRepeatButtonGeometry", typeof(Geometry), typeof(BaseCanvasSliderGeometryProvider));

        public static readonly DependencyProperty IncreaseRepeatButtonGeometryProperty =
            DependencyProperty.Register("IncreaseRepeatButtonGeometry", typeof(Geometry), typeof(BaseCanvasSliderGeometryProvider));

        /// <summary>
        /// No change callback is registered, so nothing here recomputes the geometries when this
        /// flips. The next UpdateGeometry call has to do that.
        /// </summary>
        public static readonly DependencyProperty IsInvertedProperty =
            DependencyProperty.Register("IsInverted", typeof(bool), typeof(BaseCanvasSliderGeometryProvider));

        public Geometry TrackGeometry
        {
            get => (Geometry)GetValue(TrackGeometryProperty);
            // The setter is protected so that only providers write the geometry and bindings only
            // read it. Like any DependencyObject member, it must be set on the thread that created
            // the object.
            protected set => SetValue(TrackGeometryProperty, value);
        }

        public Geometry DecreaseRepeatButtonGeometry
        {
            get => (Geometry)GetValue(DecreaseRepeatButtonGeometryProperty);
            protected set => SetValue(DecreaseRepeatButtonGeometryProperty, value);
        }

        public Geometry IncreaseRepeatButtonGeometry
        {
            get => (Geometry)GetValue(IncreaseRepeatButtonGeometryProperty);
            protected set => SetValue(IncreaseRepeatButtonGeometryProperty, value);
        }

        /// <summary>
        /// Swaps the spans the decrease and increase geometries cover.
        /// </summary>
        public bool IsInverted
        {
            get => (bool)GetValue(IsInvertedProperty);
            set => SetValue(IsInvertedProperty, value);
        }

        public abstract void UpdateGeometry(ICanvasSliderValueMapping mapping, double minimum, double maximum, double value);
    }
}
