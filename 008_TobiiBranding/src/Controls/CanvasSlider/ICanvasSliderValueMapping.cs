/*
 * Converts between slider values and canvas points in both directions, raising MappingChanged when
 * the conversion itself changes.
 */
using System;
using System.Windows;

namespace Tobii.Branding.Controls.CanvasSlider
{
    public interface ICanvasSliderValueMapping
    {
        event EventHandler MappingChanged;

        double GetValueForPoint(Point point, double minValue, double maxValue);

        Point GetPointForValue(double value, double minValue, double maxValue, bool ignoreMargins);
    }
}
