#nullable enable


namespace Tobii.Branding.Controls.CanvasSlider
{
    /// <summary>
    /// A class that doesn't provide any geometry for <see cref="CanvasSlider"/>.
    /// </summary>
    public class NullCanvasSliderGeometryProvider : BaseCanvasSliderGeometryProvider
    {
        /// <summary>
        /// All geometries are always cleared, so a template can bind to them while no track is
        /// drawn.
        /// </summary>
        public override void UpdateGeometry(ICanvasSliderValueMapping? mapping, double minimum, double maximum, double value)
        {
            TrackGeometry = null;
            DecreaseRepeatButtonGeometry = null;
            IncreaseRepeatButtonGeometry = null;
        }
    }
}
