/*
 * Keeps build and company details as string constants and builds the display strings from them on
 * each read. Warning 1591, for public members without XML documentation, is switched off for the
 * file.
 */
#pragma warning disable 1591

namespace Tobii.Internal.BuildInfo
{
    /// <summary> Version </summary>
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
        public const string DeveloperBuildRevision = "65534"; // UInt16.MaxValue - 1	

        /// <summary>
        /// This is a literal rather than being built from the constants above.
        /// </summary>
        public const string BuildName = "1.3.3.81";
        
        /// <summary>
        /// Joins major, minor and release with dots, giving "1.3.3" with the values here.
        /// </summary>
        public static string BuildNumber => $@"{Major}.{Minor}.{Release}";
        public static string AssemblyVersion => BuildNumber;
        public static string FullBuildNumber => $@"{BuildNumber}.{Build}";
        /// <summary>
        /// The check is an exact string match, so it is false for this build, whose number is "81".
        /// </summary>
        public static bool IsDeveloperBuild => Build.Equals(DeveloperBuildRevision);
        public static string Version => BuildNumber;
    }

    internal static class CompanyInfo
    {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2016";

        /// <summary>
        /// The invariant culture keeps the result the same whatever the machine's locale.
        /// </summary>
        public static string Copyright => string.Format(System.Globalization.CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);
    }
}
