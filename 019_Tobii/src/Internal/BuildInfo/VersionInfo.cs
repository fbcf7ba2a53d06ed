namespace Tobii.Internal.BuildInfo {

    using System.Globalization;

    /// <summary>
    /// Information related to build.
    /// </summary>
    internal static class VersionInfo {
        // The version number for the build
        public const string Major = "1";
        public const string Minor = "3";
        public const string Release = "3";
        public const string Build = "81";

        // The string build number, as a combination of the fixed ones
        public static string BuildNumber {
            get {
                // With Major 1, Minor 3 and Release 3 this gives "1.3.3"; Build is left out, so
                // every build of a release shares it.
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
            }
        }

        // The assembly version to be applied on the assembly
        public static string AssemblyVersion {
            get {
                // The assembly version stays at three parts, so builds of one release keep the
                // same assembly identity.
                return BuildNumber;
            }
        }

        // Prefix and postfix can be used to specify prerelease builds (like pre => 1.2.3.pre.11235 : post => 1.2.3.11235.gamma )
        public const string Prefix = "";
        public const string Postfix = "";

        // We have separated dates and times to reduce the risk of different systems generating different strings for DateTime.Now
        public const string BuildDate = "2017-03-24";
        public const string BuildTime = "11:02";
        public const string RevisionNumber = "298a5bcea825f2b4a5edd17ae387d3238b1f16c1";
        public const string ChangeList = "298a5bcea825f2b4a5edd17ae387d3238b1f16c1";
        public const string Platform = "x86";
        public const string Configuration = "Release";
        public const string DeveloperBuildRevision = "65534";

        // The FullBuildNumber including build
        public static string FullBuildNumber {
            get {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }

        public static bool IsDeveloperBuild {
            // Ordinal string comparison; true only when Build holds the reserved value "65534".
            get { return Build.Equals(DeveloperBuildRevision); }
        }

        /// <summary>
        /// Must stay a const concatenation of the parts, since string.Format cannot be used in a
        /// constant; it matches FullBuildNumber.
        /// </summary>
        public const string BuildName = BuildInfo.VersionInfo.Major + "." + BuildInfo.VersionInfo.Minor + "." + BuildInfo.VersionInfo.Release + "." + BuildInfo.VersionInfo.Build;

        public static string Version {
            get { return BuildNumber; }
        }
    }

    /// <summary>
    /// Default company information for assemblies.
    /// </summary>
    internal static class CompanyInfo {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2016";
        public static string Copyright {
            get {
                return string.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);
            }
        }
    }
}
