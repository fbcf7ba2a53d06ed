// Stands in for the HockeyApp crash-reporting client (Microsoft.HockeyApp). Plain stand-in: it
// is configured like the real one and reports nothing anywhere.
using System.Threading.Tasks;

namespace Microsoft.HockeyApp
{
    public class HockeyClient
    {
        public static HockeyClient Current { get; } = new HockeyClient();

        public void Configure(string appId)
        {
        }

        public void EnableLogging()
        {
        }

        public void AddDomainUnhandledExceptionHandler()
        {
        }

        public void AddUnobservedTaskExceptionHandler()
        {
        }

        public Task<bool> SendCrashesAsync()
        {
            return Task.FromResult(false);
        }
    }
}
