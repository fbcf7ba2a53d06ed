using System.Reflection;

// SettingsPersistence stamps saved settings with this version and reads files of at least 0.6 as
// current settings, so the assembly needs its version (the build the other parts carry).
[assembly: AssemblyVersion("1.0.1.588")]
[assembly: AssemblyFileVersion("1.0.1.588")]
