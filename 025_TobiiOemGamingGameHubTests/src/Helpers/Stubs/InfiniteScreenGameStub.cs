/*
 * A SupportedHidApplication for tests that passes its collaborators and title straight to the base
 * constructor and fixes its own identity: a single process name, a registry display name and a
 * constant GUID. A test can call FakeInstallThisApp to set InstallDirectoryPath, which the
 * string's own wording says makes the app look installed.
 */
using System;
using System.Collections.Generic;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers.Stubs
{
    public class InfiniteScreenGameStub : SupportedHidApplication
    {
        public InfiniteScreenGameStub(IProcessEventSource processEventSource,
            ILegacySettingsSerializer settingsSerializer, ISettingsPersistence settingsPersistence,
            IUsageStatisticsRecorder usageStatisticsRecorder,
            IInstalledApplicationsRepository installedApplicationsRepository, string title) 
            : base(processEventSource, settingsSerializer, settingsPersistence, usageStatisticsRecorder, installedApplicationsRepository, title)
        {
        }

        /// <summary>
        /// The list holds exactly one process name, the stub's own class name.
        /// </summary>
        public override IEnumerable<string> ProcessNames { get; } = new List<string>() { "InfiniteScreenGameStub" };

        protected override string WindowsRegistryUninstallDisplayName { get; } = "No clue";
        /// <summary>
        /// This has no setter and no initializer, so it always returns false.
        /// </summary>
        public override bool IsConfigFileAvailable { get; }
        public override Guid Guid { get; } = new Guid("a2d681d3cb384be98af18e1febbf3ce2");

        public void FakeInstallThisApp()
        {
            this.InstallDirectoryPath = "Whatever path thats not null or empty makes this app look installed";
        }

    }
}
