/*
 * Describes Arma 2: Operation Arrowhead. It has the same structure as Arma 2: a FreeTrack device
 * wrapped in an extended-view feature without head roll. It has its own id, title, uninstall name
 * and process name. It shares the "ArmA 2" profile folder with Arma 2 but gives a different
 * profile file ending, so each game edits only its own files in that folder.
 */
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
    public class Arma2OperationArrowhead : ArmaEngineApplication
    {
        public Arma2OperationArrowhead(ExtendedViewFeature.Factory extendedViewFeatureFactory,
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
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, "Arma 2 Operation Arrowhead", 21771, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            // Unlike Arma 2, the first three arguments are plain 1 rather than 2π. The last three
            // arguments are -0.5, 0.5 and 0.5.
            var freeTrackHid = freeTrackFactory(1f, 1f, 1f, -0.5f, 0.5f, 0.5f);

            ExtendedViewFeature = extendedViewFeatureFactory(freeTrackHid, defaultConfig => defaultConfig.DontSupportHeadRoll());
        }

        public override Guid Guid => new Guid("DD03CDDE-CA76-454E-9B64-796D274CE7C8");

        protected override string WindowsRegistryUninstallDisplayName => "Arma 2: Operation Arrowhead";

        /// <summary>
        /// The base install check looks for ArmA2OA.exe in the candidate folder.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] {"ArmA2OA"};

        /// <summary>
        /// This is the same Documents folder that Arma 2 uses. The two games stay apart only
        /// through the file ending below.
        /// </summary>
        protected override string UserProfileDirectoryName => "ArmA 2";

        /// <summary>
        /// The file pattern becomes ^.+\.ArmA2OAProfile$. Regex matching is case-sensitive by
        /// default, so "x.ArmA2OAProfile" matches this game but not Arma 2's ^.+\.ArmA2Profile$,
        /// whose last dot must be followed directly by "ArmA2Profile".
        /// </summary>
        protected override string UserProfileFileNameEnding => "ArmA2OAProfile";
    }
}
