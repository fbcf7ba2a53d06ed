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
    /// An Arma-engine game driven through six-axis FreeTrack.
    /// </summary>
    public class TakeOnHelicopters : ArmaEngineApplication
    {
        public TakeOnHelicopters(ExtendedViewFeature.Factory extendedViewFeatureFactory,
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
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, "Take On Helicopters", 29350, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            // The same six factory values as IronfrontLiberation1944.
            var freeTrackHid = freeTrackFactory(1f, 1f, 1f, -0.5f, 0.5f, 0.5f);

            // Unlike IronfrontLiberation1944, the default configuration is kept, so head roll
            // stays on.
            ExtendedViewFeature = extendedViewFeatureFactory(freeTrackHid, defaultConfig => defaultConfig);
        }

        public override Guid Guid => new Guid("4A7237D1-AA5F-4FA4-943A-C5622BD2A4D0");

        protected override string WindowsRegistryUninstallDisplayName => "Take On Helicopters";

        /// <summary>
        /// The process name is shorter than the title and the profile folder name.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "TakeOnH" };

        protected override string UserProfileDirectoryName => "Take On Helicopters";

        /// <summary>
        /// The same short name as the process, followed by "Profile", with no leading dot.
        /// </summary>
        protected override string UserProfileFileNameEnding => "TakeOnHProfile";
    }
}
