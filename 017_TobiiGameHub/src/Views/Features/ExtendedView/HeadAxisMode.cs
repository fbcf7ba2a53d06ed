/*
 * Chooses whether head axis values mean position or rotation.
 */
namespace Tobii.GameHub.Views.Features.ExtendedView
{
    public enum HeadAxisMode
    {
        Position,
        Rotation
    }
}
