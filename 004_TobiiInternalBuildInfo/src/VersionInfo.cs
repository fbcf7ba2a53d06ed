/*
 * Holds fixed build identifiers as constants and derives version strings from them. BuildNumber
 * joins Major, Minor and Release, FullBuildNumber appends Build to that, and AssemblyVersion and
 * Version both return BuildNumber unchanged.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;

namespace Tobii.Internal.BuildInfo
{
	internal static class VersionInfo
	{
		public const string Major = "1";
		public const string Minor = "0";
		public const string Release = "1";
		public const string Build = "588";
		public const string Prefix = "";
		public const string Postfix = "";
		public const string BuildDate = "2017-04-26";
		public const string BuildTime = "14:34";
		public const string RevisionNumber = "d8cebc4b705ced937c2b6652e4b509aa04ce098d";
		public const string ChangeList = "d8cebc4b705ced937c2b6652e4b509aa04ce098d";
		public const string Platform = "x86";
		public const string Configuration = "Release";
		public const string DeveloperBuildRevision = "65534";
		public const string BuildName = "1.0.1.588";

		public static string BuildNumber
		{
			// With the current constants this yields "1.0.1".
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
			// This is an ordinal string comparison, so it is false with the current values because
			// "588" differs from "65534".
			get { return Build.Equals(DeveloperBuildRevision); }
		}

		public static string Version
		{
			get { return BuildNumber; }
		}
	}
}
