/*
 * Starts HockeyApp crash reporting unless running inside the WPF designer. It configures the
 * client with the given app id, turns on its logging, and hooks unhandled AppDomain and unobserved
 * task exceptions. It then sends stored crash reports on a background task without awaiting them.
 */
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using Microsoft.HockeyApp;

namespace Tobii.Oem.Gaming.Common.Logging
{
    public static class HockeyAppHelper
    {
        public static void Init(string hockeyAppId)
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }
            HockeyClient.Current.Configure(hockeyAppId);
            HockeyClient.Current.EnableLogging(); // Enable logging
            HockeyClient.Current.AddDomainUnhandledExceptionHandler();
            HockeyClient.Current.AddUnobservedTaskExceptionHandler();
            Task.Run(() => HockeyClient.Current.SendCrashesAsync());
        }
    }
}
