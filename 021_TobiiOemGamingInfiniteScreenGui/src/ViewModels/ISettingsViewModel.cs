namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    /// <summary>
    /// Marks a view model that edits settings.
    /// </summary>
    public interface ISettingsViewModel
    {
    }
}
