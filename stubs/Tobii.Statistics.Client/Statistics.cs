// Stands in for the usage-statistics upload client. Plain stand-in: records are dropped, nothing
// is sent.
using System;

namespace Tobii.Statistics.Client.Engine
{
    public class Configuration
    {
        public bool DeveloperSessionToTempDir { get; set; }
    }

    public interface IStatistics : IDisposable
    {
        void Record(string id, params object[] arguments);
    }

    public static class UsageStatistics
    {
        public static IStatistics Create(string applicationName, int applicationVersion, Configuration configuration)
        {
            return new NullStatistics();
        }

        private class NullStatistics : IStatistics
        {
            public void Record(string id, params object[] arguments)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}

namespace Tobii.Statistics.Client.Recorders
{
    using Tobii.Statistics.Client.Engine;

    public class CommonRecorders : IDisposable
    {
        public static CommonRecorders Create(IStatistics statistics)
        {
            return new CommonRecorders();
        }

        public void Dispose()
        {
        }
    }
}

namespace Tobii.Statistics.Client.Common
{
    public static class Version
    {
        /// <summary>Packs major, minor and build into one number that reads as the version.</summary>
        public static long Compute(int major, int minor, int build)
        {
            return (major * 1000L + minor) * 100000L + build;
        }
    }
}
