namespace Tobii.Internal.BuildInfo
{
	using System;
	using System.Reflection;
	using System.Globalization;

	/// <summary>
	/// Constants for the build information
	/// </summary>
	internal static class VersionInfo
	{
	    public const string Major               = "1";
	    public const string Minor               = "0";
	    public const string Release             = "1";
	    public const string Build               = "588";
	    public const string Prefix              = "";
	    public const string Postfix             = "";
	    public const string BuildDate           = "2017-04-26";
	    public const string BuildTime           = "14:34";
	    public const string RevisionNumber      = "d8cebc4b705ced937c2b6652e4b509aa04ce098d";
	    public const string ChangeList          = "d8cebc4b705ced937c2b6652e4b509aa04ce098d";
	    public const string Platform            = "x86";
	    public const string Configuration       = "Release";
	    public const string DeveloperBuildRevision = "65534";

	    /// <summary>
	    /// Kept as a literal, so it must be updated alongside Major, Minor, Release and Build.
	    /// </summary>
	    public const string BuildName           = "1.0.1.588";

		/// <summary>
		/// Gets the build version, on the format major.minor.release
		/// </summary>
		public static string BuildNumber
		{
		    get
		    {
				// Invariant culture keeps the dots and digits independent of the user's locale,
				// giving "1.0.1" here.
				return string.Format(
					CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
			}
		}

		/// <summary>
		/// Gets the assembly version (may use the same format major.minor.release.revision)
		/// </summary>
		public static string AssemblyVersion
		{
		    get
		    {
				// Has three parts like BuildNumber and omits Build.
				return BuildNumber;
			}
		}

		/// <summary>
		/// Gets the build version, on the format major.minor.release.revision
		/// </summary>
		public static string FullBuildNumber
		{
		    get
		    {
				return string.Format(
					CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
			}
		}

		/// <summary>
		/// Returns true if this is a private developer build.
		/// </summary>
		public static bool IsDeveloperBuild
		{
			get
			{
				// Ordinal string comparison, so "588" against "65534" yields false.
				return Build.Equals(DeveloperBuildRevision);
			}
		}

        /// <summary>
        /// Gets the full build version string, may include prefix and postfix
        /// </summary>
        public static string Version
        {
            get
            {
                // Prefix and Postfix are not applied, so this matches BuildNumber exactly.
                return BuildNumber;
            }
        }
	}
}
