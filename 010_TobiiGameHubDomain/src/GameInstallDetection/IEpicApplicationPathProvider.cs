namespace Tobii.GameHub.Domain.GameInstallDetection
{
    /// <summary>
    /// Finds the Epic launcher's data folder.
    /// </summary>
    public interface IEpicApplicationPathProvider : IApplicationPathProvider
    {
    }
}
