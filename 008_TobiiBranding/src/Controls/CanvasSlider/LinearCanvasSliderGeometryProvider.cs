/*
 * Turns a linear value mapping into three line geometries: the whole track and the two pieces on
 * either side of the current value. Endpoints come from the mapping's GetPointForValue with
 * margins ignored, so lines reach the raw segment ends even where the thumb stops short. Any other
 * mapping, or none, clears all three; existing LineGeometry instances are reused when present.
 */
#nullable enable

using Tobii.Branding.Utils;
using System.Windows;
using System.Windows.Media;

namespace Tobii.Branding.Controls.CanvasSlider
{
    /// <summary>
    /// A class that provides geometry for <see cref="CanvasSlider"/> used with
    /// <see cref="LinearCanvasSliderValueMapping"/>.
    /// </summary>
    public class LinearCanvasSliderGeometryProvider : BaseCanvasSliderGeometryProvider
    {
        public override void UpdateGeometry(ICanvasSliderValueMapping? mapping, double minimum, double maximum, double value)
        {
            // A null mapping also fails this test, so past it the mapping is known to be a linear
            // one.
            if (!(mapping is LinearCanvasSliderValueMapping))
            {
                TrackGeometry = null;
                DecreaseRepeatButtonGeometry = null;
                IncreaseRepeatButtonGeometry = null;
                return;
            }

            // Full track from minimum to maximum; if the mapped line has zero length, both ends
            // come back as (0,0).
            LineGeometry trackGeometry = TrackGeometry as LineGeometry ?? new LineGeometry();
            trackGeometry.StartPoint = mapping.GetPointForValue(minimum, minimum, maximum, true);
            trackGeometry.EndPoint = mapping.GetPointForValue(maximum, minimum, maximum, true);
            TrackGeometry = trackGeometry;

            // Inverted swaps which button gets the low part: the increase segment then runs from
            // minimum to value, the decrease segment from value to maximum.
            if (IsInverted)
            {
                LineGeometry increaseRepeatButtonGeometry =
                    IncreaseRepeatButtonGeometry as LineGeometry ?? new LineGeometry();

                increaseRepeatButtonGeometry.StartPoint = mapping.GetPointForValue(minimum, minimum, maximum, true);
                increaseRepeatButtonGeometry.EndPoint = mapping.GetPointForValue(value, minimum, maximum, true);
                IncreaseRepeatButtonGeometry = increaseRepeatButtonGeometry;

                LineGeometry decreaseRepeatButtonGeometry =
                    DecreaseRepeatButtonGeometry as LineGeometry ?? new LineGeometry();

                decreaseRepeatButtonGeometry.StartPoint = mapping.GetPointForValue(value, minimum, maximum, true);
                decreaseRepeatButtonGeometry.EndPoint = mapping.GetPointForValue(maximum, minimum, maximum, true);
                DecreaseRepeatButtonGeometry = decreaseRepeatButtonGeometry;
            }
            else
            {
                LineGeometry decreaseRepeatButtonGeometry =
                    DecreaseRepeatButtonGeometry as LineGeometry ?? new LineGeometry();

                // Example: minimum 0, maximum 10 and value 4 on a line from (0,0) to (100,0) give
                // t = 0.4, so this segment is (0,0)-(40,0) and the increase one is (40,0)-(100,0).
                decreaseRepeatButtonGeometry.StartPoint = mapping.GetPointForValue(minimum, minimum, maximum, true);
                decreaseRepeatButtonGeometry.EndPoint = mapping.GetPointForValue(value, minimum, maximum, true);
                DecreaseRepeatButtonGeometry = decreaseRepeatButtonGeometry;

                LineGeometry increaseRepeatButtonGeometry =
                    IncreaseRepeatButtonGeometry as LineGeometry ?? new LineGeometry();

                increaseRepeatButtonGeometry.StartPoint = mapping.GetPointForValue(value, minimum, maximum, true);
                increaseRepeatButtonGeometry.EndPoint = mapping.GetPointForValue(maximum, minimum, maximum, true);
                IncreaseRepeatButtonGeometry = increaseRepeatButtonGeometry;
            }
        }
    }
}
