/*
 * Wraps a usage statistics service for the running application. The constructor sets the
 * developer-session flag, encodes the entry assembly's version, and creates the service plus
 * common recorders built on it. Record forwards events by id, and disposal releases the recorders
 * before the service they were created from.
 */
using System;
using System.Net.NetworkInformation;
using Tobii.Statistics.Client.Common;
using Tobii.Statistics.Client.Engine;
using Tobii.Statistics.Client.Recorders;

namespace Tobii.Oem.Gaming.Common.Statistics
{
    public class UsageStatisticsRecorder : DisposableBase, IUsageStatisticsRecorder
    {
        private readonly IStatistics _statisticsService;
        private readonly CommonRecorders _commonRecorder;

        public UsageStatisticsRecorder(Configuration configuration)
        {
            const bool testRun = false;
            // testRun is a constant false, so only the domain check decides whether developer
            // sessions go to the temp directory.
            configuration.DeveloperSessionToTempDir = testRun || IsTobiiComputer;

            // Only Major, Minor and Build feed the encoded number; Revision is ignored, and the
            // long result is cast to int for the service.
            var applicationVersion = EncodeVersionToHumanReadable64Bit(System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
            _statisticsService = UsageStatistics.Create("Tobii.GameHub", (int)applicationVersion, configuration);
            _commonRecorder = CommonRecorders.Create(_statisticsService);
        }

        public void Record(string id, params object[] arguments)
        {
            _statisticsService.Record(id, arguments: arguments);
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();
            _commonRecorder.Dispose();
            _statisticsService.Dispose();
        }

        private static bool IsTobiiComputer
        {
            get
            {
                // Compares the machine's DNS domain name, ignoring case, with one fixed domain.
                return IPGlobalProperties.GetIPGlobalProperties().DomainName.Equals("intranet.example", StringComparison.OrdinalIgnoreCase);
            }
        }

        private static long EncodeVersionToHumanReadable64Bit(System.Version version)
        {
            return Tobii.Statistics.Client.Common.Version.Compute(version.Major, version.Minor, version.Build);
        }
    }
}
