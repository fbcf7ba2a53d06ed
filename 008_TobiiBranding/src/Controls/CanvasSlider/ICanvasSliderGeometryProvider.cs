/*
 * Supplies track and repeat-button shapes for a canvas slider, rebuilt by UpdateGeometry from a
 * value mapping and the slider's range and value.
 */
using System.Windows.Media;

namespace Tobii.Branding.Controls.CanvasSlider
{
    public interface ICanvasSliderGeometryProvider
    {
        Geometry TrackGeometry { get; }

        Geometry DecreaseRepeatButtonGeometry { get; }

        Geometry IncreaseRepeatButtonGeometry { get; }

        void UpdateGeometry(ICanvasSliderValueMapping mapping, double minimum, double maximum, double value);
    }
}
