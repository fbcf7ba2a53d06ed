using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using NUnit.Framework;

/// <summary>
/// Mono keeps HKEY_LOCAL_MACHINE where MONO_REGISTRY_PATH names, read at the first access in a
/// process. Every test run gets its own store in the temp folder, so runs side by side don't see
/// each other's keys; it is removed when the run ends, as is the run's own home folder (the
/// project's build gives each run one in the temp folder).
/// </summary>
[SetUpFixture]
public class RegistryStore
{
    private static readonly string Store = Path.Combine(Path.GetTempPath(), "gamehub-tests-registry-" + Process.GetCurrentProcess().Id);

    [OneTimeSetUp]
    public void UseOwnStore()
    {
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Store);
        Registry.LocalMachine.OpenSubKey("SOFTWARE")?.Dispose();
    }

    [OneTimeTearDown]
    public void RemoveStore()
    {
        if (Directory.Exists(Store))
            Directory.Delete(Store, true);
        var home = Environment.GetEnvironmentVariable("HOME");
        if (home != null && Path.GetFileName(home).StartsWith("gamehub-tests-home-") && Directory.Exists(home))
            Directory.Delete(home, true);
    }
}
