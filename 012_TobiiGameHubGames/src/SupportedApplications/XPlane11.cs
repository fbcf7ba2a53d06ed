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
    /// X-Plane 11; its plug-in reads the shared memory named with version "11".
    /// </summary>
    public class XPlane11 : XPlaneBase
    {
        /// <summary>
        /// Only the name, catalogue id, version string and Guid differ from XPlane12.
        /// </summary>
        public XPlane11(ExtendedViewFeature.Factory extendedViewFeatureFactory,
            ThirdPersonCameraFeature.Factory thirdPersonCameraFeatureFactory,
            XPlaneHid.Factory xplaneFactory,
            IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IApplicationUninstallRegistry uninstallRegistry,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Message> messageDispatcher)
            : base(extendedViewFeatureFactory, thirdPersonCameraFeatureFactory, xplaneFactory, processEventSource, installedApplicationsRepository, statisticsRecorder, logger, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher, "X-Plane 11", 92487, "11")
        {
        }

        /// <summary>
        /// Differs from XPlane12's Guid only in the last digits, and the two must stay distinct.
        /// </summary>
        public override Guid Guid => new Guid("7E1F3A52-2B6C-4D0B-9F4E-3C5A8B1D6E11");

        /// <summary>
        /// The display name carries the version, so each version can be told apart in the uninstall
        /// registry.
        /// </summary>
        protected override string WindowsRegistryUninstallDisplayName => "X-Plane 11";

        /// <summary>
        /// Both versions run as X-Plane.exe; the install folder tells them apart.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "X-Plane" };
    }
}
