/*
 * Holds build metadata as string constants and derives version strings from them. BuildNumber
 * joins Major, Minor and Release, and AssemblyVersion, Version and FullBuildNumber all build on
 * it, so editing those constants changes every derived string.
 */
using System.Globalization;

namespace Tobii.Internal.BuildInfo
{
    internal static class VersionInfo
    {
        public const string Major = "0";
        public const string Minor = "1";
        public const string Release = "11";
        public const string Build = "0";
        public const string Prefix = "";
        public const string Postfix = "";
        public const string BuildDate = "2015-01-30";
        public const string BuildTime = "09:34";
        public const string RevisionNumber = "7af881e40e777dd47d2825fca8d4c22f8987d16e";
        public const string ChangeList = "7af881e40e777dd47d2825fca8d4c22f8987d16e";
        public const string Platform = "x86";
        public const string Configuration = "Release";
        public const string DeveloperBuildRevision = "65534";
        /// <summary>
        /// BuildName is a literal, not computed from Major, Minor and Release, so editing those
        /// parts leaves it unchanged.
        /// </summary>
        public const string BuildName = "0.1.11";

        /// <summary>
        /// Version as "Major.Minor.Release".
        /// </summary>
        public static string BuildNumber
        {
            // The invariant culture keeps the output independent of the current thread's culture;
            // with the constants shown this yields "0.1.11".
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release); }
        }

        /// <summary>
        /// Version as "Major.Minor.Release".
        /// </summary>
        public static string AssemblyVersion
        {
            get { return BuildNumber; }
        }

        /// <summary>
        /// Version as "Major.Minor.Release.Build".
        /// </summary>
        public static string FullBuildNumber
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build); }
        }

        /// <summary>
        /// Indicates whether this is a developer build.
        /// </summary>
        public static bool IsDeveloperBuild
        {
            // True only when DeveloperBuildRevision is exactly "0"; the current value is not "0",
            // so this returns false.
            get { return "0".Equals(DeveloperBuildRevision); }
        }

        /// <summary>
        /// Gets the build version.
        /// </summary>
        public static string Version
        {
            get { return BuildNumber; }
        }
    }
}
