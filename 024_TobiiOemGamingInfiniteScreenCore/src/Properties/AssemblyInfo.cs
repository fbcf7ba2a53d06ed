using System.Reflection;
using Tobii.Internal.BuildInfo;

[assembly: AssemblyVersion(VersionInfo.BuildName)]
[assembly: AssemblyFileVersion(VersionInfo.BuildName)]
