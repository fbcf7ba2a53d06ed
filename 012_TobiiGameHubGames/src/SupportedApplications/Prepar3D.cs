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
    /// Head pose goes to the simulator through the SimConnect helper process.
    /// </summary>
    public class Prepar3D : SimConnectApplication
    {
        /// <summary>
        /// All the SimConnect wiring is in SimConnectApplication; only the name and catalogue id
        /// are given here.
        /// </summary>
        public Prepar3D(ExtendedViewFeature.Factory extendedViewFeatureFactory,
            Func<SimConnectHid.OverrideSimConnectLibraryPathDelegate, SimConnectHid> simConnectFactory,
            IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IApplicationUninstallRegistry uninstallRegistry,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Message> messageDispatcher)
            : base(extendedViewFeatureFactory, simConnectFactory, processEventSource, installedApplicationsRepository, statisticsRecorder, logger, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher, "Prepar3D", 29347)
        {
        }

        public override Guid Guid => new Guid("DEB8F4D2-5578-4DF6-A6B5-3F41F9EB8C17");

        /// <summary>
        /// Unlike FlightSimulatorX, install detection is left to the base class, using the title.
        /// </summary>
        protected override string WindowsRegistryUninstallDisplayName => "Prepar3D";

        /// <summary>
        /// SimConnectApplication's install check requires Prepar3D.exe in the folder.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "Prepar3D" };
    }
}
