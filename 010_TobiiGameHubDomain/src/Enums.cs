/*
 * Enumerations for dead-zone settings: which axis drives scaling, plus horizontal and vertical
 * alignment choices.
 */
namespace Tobii.GameHub.Domain
{
    public enum DeadZoneScaleType
    {
        None,
        ScaleByHorizontal,
        ScaleByVertical
    }

    public enum DeadZoneHorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum DeadZoneVerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
