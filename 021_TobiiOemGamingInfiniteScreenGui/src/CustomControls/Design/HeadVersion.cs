/*
 * Two-value enumeration naming a head view: TopView or RightView.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.CustomControls.Design
{
    public enum HeadVersion
    {
        TopView,
        RightView
    }
}
