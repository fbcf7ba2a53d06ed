/*
 * Three content states: Supported, NotInstalled, or Unsupported.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public enum DisplayableContent
    {
        Supported,
        NotInstalled,
        Unsupported,
    }
}
