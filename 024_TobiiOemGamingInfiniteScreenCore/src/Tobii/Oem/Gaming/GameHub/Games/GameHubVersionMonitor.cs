using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Tobii.Oem.Gaming.Common;

namespace Tobii.Oem.Gaming.GameHub.Games
{
    /// <summary>
    /// Checks once an hour for a newer version in the "versioninfo" file under the folder or
    /// address the app setting VersionInfoUrl names (default: the "updates" folder beside the
    /// application). A relative setting is taken from the application folder.
    /// </summary>
    public class GameHubVersionMonitor : ApplicationVersionMonitor
    {
        private const string VersionInfoUrlSettingName = "VersionInfoUrl";
        private const string DefaultVersionInfoUrl = "updates/";

        public GameHubVersionMonitor()
            : base(GetVersionInfoUri(), TimeSpan.FromHours(1), (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version)
        {
        }

        private static Uri GetVersionInfoUri()
        {
            var setting = ConfigurationManager.AppSettings[VersionInfoUrlSettingName] ?? DefaultVersionInfoUrl;
            return Uri.TryCreate(setting, UriKind.Absolute, out var uri)
                ? uri
                : new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting));
        }
    }
}
