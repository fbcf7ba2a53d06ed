/*
 * Holds the build's version constants and derives dotted version strings from them on each
 * property read. BuildNumber joins major, minor and release; AssemblyVersion and Version both
 * return it unchanged, and FullBuildNumber appends the build counter.
 */
using System;
using System.Globalization;

namespace Tobii.Internal.BuildInfo
{
    internal static class VersionInfo
    {
        public const string Major = "1";
        public const string Minor = "3";
        public const string Release = "6";
        public const string Build = "95";
        public const string Prefix = "";
        public const string Postfix = "";
        
        public const string BuildDate = "2017-06-01";
        public const string BuildTime = "11:00";
        public const string RevisionNumber = "d167a352405ec61510a10c2b55d73b4f510ec5b8";
        public const string ChangeList = "d167a352405ec61510a10c2b55d73b4f510ec5b8";
        public const string Platform = "x86";
        public const string Configuration = "Release";
        /// <summary>
        /// Build counter value that marks a developer build; IsDeveloperBuild compares Build
        /// against it.
        /// </summary>
        public const string DeveloperBuildRevision = "65534";
        public const string BuildName = "1.3.6.95";

        public static string BuildNumber
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release); }
        }

        public static string AssemblyVersion
        {
            get { return BuildNumber; }
        }

        public static string FullBuildNumber
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }

        public static bool IsDeveloperBuild
        {
            get
            {
                // Ordinal string equality is true only when Build holds exactly the same text, so
                // the current 95 gives false.
                return Build.Equals(DeveloperBuildRevision);
            }
        }

        public static string Version
        {
            get { return BuildNumber; }
        }
    }
}
