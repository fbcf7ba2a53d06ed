namespace Tobii.GameHub.ViewModels
{
    /// <summary>
    /// Which content is shown for a game, based on its support and install state.
    /// </summary>
    public enum DisplayableContent
    {
        SupportedInstalled,
        SupportedNotInstalled,
        Unsupported
    }
}
