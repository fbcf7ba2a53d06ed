namespace Tobii.GameHub.ViewModels
{
    /// <summary>
    /// Which content is shown for a game, based on its support and install state.
    /// </summary>
    public enum DisplayableContent
    {
        SupportedInstalled,
        SupportedNotInstalled,
        Unsupported,
        // The names the game page sets: a game still to install, or one whose settings show.
        Install = SupportedNotInstalled,
        Configurations = SupportedInstalled
    }
}
