using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// A simulator whose head pose goes to it through the SimConnect helper process; no game
    /// configuration file is changed.
    /// </summary>
    public abstract class SimConnectApplication : SupportedHidApplication
    {
        protected SimConnectApplication(ExtendedViewFeature.Factory extendedViewFeatureFactory,
            Func<SimConnectHid.OverrideSimConnectLibraryPathDelegate, SimConnectHid> simConnectFactory,
            IProcessEventSource processEventSource,
            IInstalledApplicationsRepository installedApplicationsRepository,
            IStatisticsRecorder statisticsRecorder,
            ILogger logger,
            ITrackerStatusAdapter trackerStatusAdapter,
            IApplicationActivationTracker applicationActivationTracker,
            IApplicationUninstallRegistry uninstallRegistry,
            IStateSubject<State> stateSubject,
            IMessageDispatcher<Message> messageDispatcher,
            string name,
            int algoliaId)
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, name, algoliaId, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            // The helper loads SimConnect.dll from the installed assemblies.
            var simConnectHid = simConnectFactory(SimConnectHid.DontOverrideSimConnectLibraryPath);

            // Every simulator uses the default extended-view configuration unchanged.
            ExtendedViewFeature = extendedViewFeatureFactory(simConnectHid, defaultConfig => defaultConfig);
        }

        /// <summary>
        /// Reported for every simulator. It is not sealed, so a subclass may override it.
        /// </summary>
        public override bool IsConfigFileAvailable => true;

        protected override bool IsInstallLocationValid(ref DirectoryInfo directory)
        {
            // The base check runs first, and a failure there stops before the disk is touched.
            if (!base.IsInstallLocationValid(ref directory))
            {
                return false;
            }

            // The folder must hold the first process name plus ".exe".
            return directory.ExistsNow() && File.Exists(Path.Combine(directory.FullName, ProcessNames.FirstOrDefault() + ".exe"));
        }
    }
}
