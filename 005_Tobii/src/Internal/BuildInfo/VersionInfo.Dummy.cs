/*
 * Holds build metadata as string constants and derives version strings from them with
 * culture-invariant formatting. BuildNumber is the base that AssemblyVersion, Version and
 * FullBuildNumber build on.
 */
using System;
using System.Globalization;

namespace Tobii.Internal.BuildInfo
{
    internal static class VersionInfo
    {
        public const string Major = "1";
        public const string Minor = "3";
        public const string Release = "3";
        public const string Build = "81";
        public const string Prefix = "";
        public const string Postfix = "";
        public const string BuildDate = "2017-03-24";
        public const string BuildTime = "11:02";
        public const string RevisionNumber = "298a5bcea825f2b4a5edd17ae387d3238b1f16c1";
        public const string ChangeList = "298a5bcea825f2b4a5edd17ae387d3238b1f16c1";
        public const string Platform = "x86";
        public const string Configuration = "Release";
        public const string DeveloperBuildRevision = "65534";

        public const string BuildName = "1.3.3.81";

        public static string BuildNumber
        {
            // Joins Major, Minor and Release with dots, so "1", "3" and "3" give "1.3.3".
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release); }
        }

        public static string AssemblyVersion
        {
            get { return BuildNumber; }
        }

        public static string FullBuildNumber
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build); }
        }

        public static bool IsDeveloperBuild
        {
            // Ordinal string comparison, so Build "81" against "65534" gives false.
            get { return Build.Equals(DeveloperBuildRevision); }
        }

        public static string Version
        {
            get { return BuildNumber; }
        }
    }
}
