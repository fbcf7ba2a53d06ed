namespace Tobii.Internal.BuildInfo
{
    using System;
    using System.Globalization;

    internal static class VersionInfo
    {
        public const string Major = "2";
        public const string Minor = "4";
        public const string Release = "1";
        public const string Build = "3694";
        public const string Prefix = "";
        public const string Postfix = "";

        public const string BuildDate = "2016-10-14";
        public const string BuildTime = "10:57";

        public const string RevisionNumber = "18b430c7c1fa5dca32446c86ef593220371d5ede";
        public const string ChangeList = "18b430c7c1fa5dca32446c86ef593220371d5ede";

        public const string Platform = "x86";
        public const string Configuration = "Release";

        public const string DeveloperBuildRevision = "65534";

        /// <summary>
        /// Being const, this is concatenated at compile time into "2.4.1.3694", the same text
        /// FullBuildNumber produces at run time.
        /// </summary>
        public const string BuildName = Major + "." + Minor + "." + Release + "." + Build;

        public static string BuildNumber
        {
            get
            {
                // With the current constants this gives "2.4.1"; invariant culture keeps the
                // output independent of machine locale.
                return String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
            }
        }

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
                return String.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }

        public static bool IsDeveloperBuild
        {
            get
            {
                // Ordinal string equality, so with Build "3694" and DeveloperBuildRevision "65534"
                // this returns false.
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

    internal static class CompanyInfo
    {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2015";
        public static string Copyright
        {
            get
            {
                // Places the company name before the range, separated by single spaces.
                return String.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);
            }
        }
    }
}
