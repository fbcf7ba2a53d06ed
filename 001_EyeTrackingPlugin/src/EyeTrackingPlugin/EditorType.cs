/*
 * Kind of editor control; Slider is the zero default.
 */
namespace EyeTrackingPlugin
{
    public enum EditorType
    {
        Slider,
        KeySelector
    }
}
