/*
 * Describes Arma 2 to the hub. It builds a FreeTrack six-degree-of-freedom device and wraps it in
 * an extended-view feature that has head roll turned off. It also supplies the id, title, process
 * name, uninstall name and profile naming that the Arma base class uses to detect the game and
 * find its profile files.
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
    public class Arma2 : ArmaEngineApplication
    {
        public Arma2(ExtendedViewFeature.Factory extendedViewFeatureFactory,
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
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, "Arma 2", 29314, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            // Each of the first three arguments is 360 degrees in radians: 360/180 = 2, times π ≈
            // 6.283. The last three arguments are -0.3, 0.3 and 0.3.
            var freeTrackHid = freeTrackFactory(360/180f*(float) Math.PI, 360/180f*(float) Math.PI, 360/180f*(float) Math.PI, -0.3f, 0.3f, 0.3f);

            // The default extended-view configuration is kept except that head roll is switched
            // off through DontSupportHeadRoll.
            ExtendedViewFeature = extendedViewFeatureFactory(freeTrackHid, defaultConfig => defaultConfig.DontSupportHeadRoll());
        }

        /// <summary>
        /// A new Guid is built on each read, but its value is always the same, so it is a stable id
        /// for this game.
        /// </summary>
        public override Guid Guid => new Guid("80668153-1694-4BBB-9724-BFF25201AC63");

        protected override string WindowsRegistryUninstallDisplayName => "Arma 2";

        /// <summary>
        /// The base install check accepts a folder only if it contains ArmA2.exe.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] {"ArmA2"};

        protected override string UserProfileDirectoryName => "ArmA 2";

        /// <summary>
        /// The base class builds the profile file pattern ^.+\.ArmA2Profile$ from this ending.
        /// </summary>
        protected override string UserProfileFileNameEnding => "ArmA2Profile";
    }
}
