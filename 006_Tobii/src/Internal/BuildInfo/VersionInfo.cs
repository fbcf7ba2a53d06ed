namespace Tobii.Internal.BuildInfo
{
    internal static class VersionInfo
    {
        #region version information
        public const string Major = "2";
        public const string Minor = "3";
        public const string Release = "2";
        public const string Build = "3432";
        public const string Prefix = "";
        public const string Postfix = "";
        #endregion
        #region build information
        public const string BuildDate = "2016-08-09";
        public const string BuildTime = "16:28";
        public const string RevisionNumber = "8bb3daf118c2ed80d4a08922b31149d824305cc5";
        public const string ChangeList = "8bb3daf118c2ed80d4a08922b31149d824305cc5";
        public const string Platform = "x86";
        public const string Configuration =
#if (DEBUG)
            "Debug";
#else
            "Release";
#endif
        public const string DeveloperBuildRevision = "65534";
        public const string BuildName = "2.3.2.3432";
        public static string BuildNumber
        {
            get
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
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
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }
        public static bool IsDeveloperBuild
        {
            get
            {
                return Build.Equals(DeveloperBuildRevision);
            }
        }
        #endregion
        #region obsolete build number accessors
        [System.ObsoleteAttribute("Use BuildNumber and Build instead")]
        public static string Version
        {
            get
            {
                return BuildNumber;
            }
        }
        #endregion
    }

    internal static class CompanyInfo
    {
        #region Company information
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2015";
        public static string Copyright
        {
            get
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);
            }
        }

        #endregion
    }
}
