/*
 * Describes Arma 3 on top of the Arma base class. It builds a FreeTrack device with no head roll
 * and accepts either of two executables. It looks for profiles in a custom folder named with " -
 * Other Profiles". It replaces the base FreeTrack edit with one that writes a whole freeTrackClass
 * block into each profile file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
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
    public class Arma3 : ArmaEngineApplication
    {
        public Arma3(ExtendedViewFeature.Factory extendedViewFeatureFactory,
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
            : base(processEventSource, installedApplicationsRepository, statisticsRecorder, logger, "Arma 3", 21479, trackerStatusAdapter, applicationActivationTracker, uninstallRegistry, stateSubject, messageDispatcher)
        {
            var freeTrackHid = freeTrackFactory(1f, 1f, 1f, -0.3f, 0.3f, 0.3f);

            ExtendedViewFeature = extendedViewFeatureFactory(freeTrackHid, defaultConfig => defaultConfig.DontSupportHeadRoll());
        }

        public override Guid Guid => new Guid("505B20D2-3C7C-465A-906A-AED5F7559BF0");

        /// <summary>
        /// A fixed non-empty value replaces the base class's ImportantNote for this game only.
        /// </summary>
        public override string ImportantNote { get; protected set; } = "arma3_importantnote";

        protected override string WindowsRegistryUninstallDisplayName => "Arma 3";

        /// <summary>
        /// Installs with either the 32-bit or the 64-bit executable pass the base check, because it
        /// accepts the folder if any listed name plus ".exe" exists.
        /// </summary>
        public override IEnumerable<string> ProcessNames => new[] { "arma3", "arma3_x64" };

        protected override string UserProfileDirectoryName => "Arma 3";

        protected override string UserProfileFileNameEnding => "Arma3Profile";

        /// <summary>
        /// Gives "Arma 3 - Other Profiles", whereas the base default would be "Arma 3 Other
        /// Profiles".
        /// </summary>
        protected override string CustomProfileDirectoryName => UserProfileDirectoryName + " - Other Profiles";

        /// <summary>
        /// Runs once per matched profile file, as called from ModifyConfigurationFiles. It reads
        /// the whole file, edits the text in memory and writes the whole file back.
        /// </summary>
        protected override void EnableFreeTrack(FileSystemInfo configFile)
        {
            var configFileContent = File.ReadAllText(configFile.FullName);

            // Matches a freeTrackClass block whose enabled and ownSettings entries are each 0 or
            // 1, in that order, with any whitespace between tokens but none around '='.
            var regex = new Regex("class\\s*freeTrackClass\\s*{\\s*enabled=[10];\\s*ownSettings=[10];\\s*};");
            var replacement = "class freeTrackClass" + Environment.NewLine +
                              "{" + Environment.NewLine +
                              "\tenabled=1;" + Environment.NewLine +
                              "\townSettings=1;" + Environment.NewLine +
                              "};";

            // For example, "class freeTrackClass {enabled=0; ownSettings=1;};" is matched and
            // rewritten as the multi-line block with both entries set to 1. A block with a
            // different layout does not match, so a new block is appended instead.
            if (regex.IsMatch(configFileContent))
            {
                // Replace rewrites every matching block, not only the first.
                configFileContent = regex.Replace(configFileContent, replacement);
            }
            else
            {
                // Appending a newline after the block keeps any later additions on their own line.
                configFileContent += replacement + Environment.NewLine;
            }

            File.WriteAllText(configFile.FullName, configFileContent);
        }
    }
}
