using AbreVinci.Embryo.App;
using Tobii.GameHub.Domain;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.FileSystem;

namespace Tobii.GameHub.Games.SupportedApplications
{
    /// <summary>
    /// Star Citizen has eye tracking built in, so it is only listed and found on disk. The id is a
    /// local one: the shipped catalogue has no entry for this game.
    /// </summary>
    public class StarCitizen : SourceIntegrationSupportedApplication
    {
        public StarCitizen(IInstalledApplicationsRepository installedApplicationsRepository,
            IReadOnlyFileSystem fileSystem,
            IMessageDispatcher<Message> messageDispatcher)
            : base(GameInfo.CreateDefault(new GameId(90001), "Star Citizen") with { IsSourceIntegrated = true },
                installedApplicationsRepository, fileSystem, messageDispatcher)
        {
        }
    }
}
