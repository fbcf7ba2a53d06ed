/*
 * A minimal SupportedApplication for tests: it watches no processes, offers exactly one
 * FeatureForTest, and leaves its registry display name null.
 */
using System.Collections.Generic;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Statistics;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.Persistence;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    internal class SupportedApplicationForTest : SupportedApplication
    {
        public SupportedApplicationForTest(IProcessEventSource processEventSource, ISettingsPersistence settingsPersistence, IUsageStatisticsRecorder usageStatisticsRecorder, string title) 
            : base(processEventSource, settingsPersistence, usageStatisticsRecorder, null, title)
        {
        }

        /// <summary>
        /// An empty list, so no process name can ever match this application.
        /// </summary>
        public override IEnumerable<string> ProcessNames { get; } = new List<string>();
        /// <summary>
        /// A single FeatureForTest gives tests exactly one feature to work with.
        /// </summary>
        public override IEnumerable<IFeature> SupportedFeatures { get; } = new List<IFeature> { new FeatureForTest() };

        /// <summary>
        /// No value is set, so this is always null.
        /// </summary>
        protected override string WindowsRegistryUninstallDisplayName { get; }
    }
}
