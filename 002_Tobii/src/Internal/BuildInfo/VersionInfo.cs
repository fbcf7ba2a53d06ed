/*
 * Keeps build metadata as string constants and works out dotted version strings from them on each
 * property read. Every derived version string starts from BuildNumber and is formatted with the
 * invariant culture.
 */
using System;
using System.Globalization;

namespace Tobii.Internal.BuildInfo
{
    internal static class VersionInfo
    {
        public const string Major = @"1";
        public const string Minor = @"3";
        public const string Release = @"3";
        public const string Build = @"81";
        public const string Prefix = @"";
        public const string Postfix = @"";
        public const string BuildDate = @"2017-03-24";
        public const string BuildTime = @"11:02";
        public const string RevisionNumber = @"298a5bcea825f2b4a5edd17ae387d3238b1f16c1";
        public const string ChangeList = @"298a5bcea825f2b4a5edd17ae387d3238b1f16c1";
        public const string Platform = @"x86";
        public const string Configuration = @"Release";
        public const string DeveloperBuildRevision = @"65534";

        /// <summary>
        /// This is separate from FullBuildNumber, so editing Build or the version parts does not
        /// update it.
        /// </summary>
        public const string BuildName = @"1.3.3.81";
        public static string BuildNumber
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
            }
        }

        /// <summary>
        /// This has three parts only, so Build never reaches the assembly version.
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                return BuildNumber;
            }
        }

        public static string FullBuildNumber
        {
            get
            {
                // With the current constants, 1.3.3 plus Build 81 gives 1.3.3.81.
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }

        public static bool IsDeveloperBuild
        {
            get
            {
                // This compares the strings ordinally, so 81 against 65534 is false; it is true
                // only when Build holds exactly that text.
                return Build.Equals(DeveloperBuildRevision);
            }
        }

        public static string Version
        {
            get
            {
                return BuildNumber;
            }
        }
    }
}
