using System;
using System.Collections.Generic;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.GameInstallDetection;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Domain.NextAdapters;
using Tobii.GameHub.Domain.SupportedHid;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Games.SupportedApplications
{
    /// <summary>
    /// An Arma-engine game driven through six-axis FreeTrack, with head roll switched off.
    /// </summary>
    public class IronfrontLiberation1944 : ArmaEngineApplication
    {
        public IronfrontLiberation1944(ExtendedViewFeature.Factory extendedViewFeatureFactory,
            FreeTrackHid.Factory6DOF freeTrackFactory,
            IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IApplicationUninstallRegistry uninstallRegistry,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Message> messageDispatcher)
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, "Iron Front: Liberation 1944", 22467, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            // Same engine and rotation scale as Arma 2 Operation Arrowhead, with head roll off.
            var freeTrackHid = freeTrackFactory(1f, 1f, 1f, -0.5f, 0.5f, 0.5f);

            // This is the only change to the default configuration.
            ExtendedViewFeature = extendedViewFeatureFactory(freeTrackHid, defaultConfig => defaultConfig.DontSupportHeadRoll());
        }

        public override Guid Guid => new Guid("36C2390B-215F-4938-9B13-1EEAC69C7AA1");

        /// <summary>
        /// The spaces around the colon are part of the display name as written here.
        /// </summary>
        protected override string WindowsRegistryUninstallDisplayName => "Iron Front : Liberation 1944";

        /// <summary>
        /// The install check looks for the first name plus ".exe", here "Ironfront.exe".
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "Ironfront" };

        /// <summary>
        /// Written with a space and without "Liberation 1944".
        /// </summary>
        protected override string UserProfileDirectoryName => "Iron Front";

        /// <summary>
        /// This suffix has no leading dot.
        /// </summary>
        protected override string UserProfileFileNameEnding => "IFProfile";
    }
}
