using System;
using System.Collections.Generic;
using System.IO;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain;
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
    public class FlightSimulatorX : SimConnectApplication
    {
        /// <summary>
        /// All the SimConnect wiring is in SimConnectApplication; only the name and catalogue id
        /// are given here.
        /// </summary>
        public FlightSimulatorX(ExtendedViewFeature.Factory extendedViewFeatureFactory,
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
            : base(extendedViewFeatureFactory, simConnectFactory, processEventSource, installedApplicationsRepository, statisticsRecorder, logger, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher, "Flight Simulator X", 21878)
        {
        }

        public override Guid Guid => new Guid("27DD9D2A-3532-4E9F-8B0A-F223DFB8D08A");

        /// <summary>
        /// Also used as the second name in the install search below.
        /// </summary>
        protected override string WindowsRegistryUninstallDisplayName => "Microsoft Flight Simulator X: Steam Edition";

        /// <summary>
        /// SimConnectApplication's install check requires fsx.exe in the folder.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "fsx" };

        /// <summary>
        /// Also searched under the Steam Edition's name, which it is installed under.
        /// </summary>
        protected override DirectoryInfo[] DetectInstallLocation()
        {
            // The search tries the title and this display name, so an install listed under either
            // one is found.
            return _installedApplicationsRepository.DetectInstallLocation(new NameQuery(GameInfo.Title, WindowsRegistryUninstallDisplayName));
        }
    }
}
