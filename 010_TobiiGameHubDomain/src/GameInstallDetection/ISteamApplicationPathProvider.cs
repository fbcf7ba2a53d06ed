namespace Tobii.GameHub.Domain.GameInstallDetection
{
    /// <summary>
    /// Finds the Steam install folder.
    /// </summary>
    public interface ISteamApplicationPathProvider : IApplicationPathProvider
    {
    }
}
