/*
 * Contract exposing a string tag that names a custom view.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    public interface ISupportCustomView
    {
        string CustomViewTag { get; }
    }
}
