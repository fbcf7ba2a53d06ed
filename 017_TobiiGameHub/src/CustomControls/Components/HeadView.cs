/*
 * Head view orientation: top, side or back.
 */
namespace Tobii.GameHub.CustomControls.Components
{
    public enum HeadView
    {
        Top,
        Side,
        Back
    }
}
