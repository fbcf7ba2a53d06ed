using System.Reflection;
using Tobii.Internal.BuildInfo;

// App.Main names its log folder after the product, so the attribute must be there.
[assembly: AssemblyProduct("InfiniteScreen")]
[assembly: AssemblyVersion(VersionInfo.BuildName)]
[assembly: AssemblyFileVersion(VersionInfo.BuildName)]
