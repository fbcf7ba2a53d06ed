/*
 * Bindable sensitivity curve settings (exponent, inflection, start and end points), plus the WPF
 * path segments that draw the resulting graph.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Tobii.GameHub.ViewModels
{
    public interface ISensitivityGradientViewModel : INotifyPropertyChanged
    {
        double Exponent { get; set; }
        double InflectionPoint { get; set; }
        double StartPoint { get; set; }
        double EndPoint { get; set; }
        PathSegmentCollection GraphCurveSegments { get; }
    }
}
