using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using NUnit.Framework;
using Tobii.GameHub.Infrastructure.Registry;
using Tobii.Gaming.Squirrel.Net;
using Tobii.Gaming.Squirrel.Net.Internal;

namespace Tobii.GameHub.Tests.Infrastructure
{
    /// <summary>
    /// The updater (016) over the Squirrel working replacement, with its install root and feed in a temp folder.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class InstallationTests
    {
        private string _root;

        [SetUp]
        public void SetUp()
        {
            _root = Path.Combine(Path.GetTempPath(), "infra-install-" + Guid.NewGuid().ToString("N"));
            // An app-1.0.0 folder under the root makes 1.0.0 the installed version.
            Directory.CreateDirectory(Path.Combine(_root, "app-1.0.0"));
            // Points the Squirrel classes at the temp root; cleared in teardown before the root is
            // deleted.
            Environment.SetEnvironmentVariable("SQUIRREL_STANDIN_ROOT", _root);
        }

        [TearDown]
        public void TearDown()
        {
            Environment.SetEnvironmentVariable("SQUIRREL_STANDIN_ROOT", null);
            Directory.Delete(_root, true);
        }

        [Test]
        public void UpdateIsCheckedAndAppliedFromALocalFolderFeed()
        {
            var feed = Harness.Feed(_root, "1.1.0");

            // as InstallationApiBootstrapper.Create wires it (the test host has no entry assembly to name the exe)
            var api = Create(feed, new string[0], null);

            Assert.That(api.CurrentlyInstalledVersion.ToString(), Is.EqualTo("1.0.0"));
            // Returns the version it applied, after unpacking the package into app-1.1.0.
            Assert.That(api.CheckForAndApplyUpdatesAsync().Result.ToString(), Is.EqualTo("1.1.0"));
            Assert.That(File.ReadAllText(Path.Combine(_root, "app-1.1.0", "GameHub.exe")), Is.EqualTo("new build"));
            Assert.That(api.CurrentlyInstalledVersion.ToString(), Is.EqualTo("1.1.0"));
            // With nothing newer in the feed, the result is null.
            Assert.That(api.CheckForAndApplyUpdatesAsync().Result, Is.Null, "nothing newer in the feed");
            Assert.That(() => Create("https://updates.example/GameHub/updatesV2/", new string[0], null).CheckForAndApplyUpdatesAsync().Wait(),
                Throws.Exception, "a server feed is not reached");
        }

        [Test]
        public void InstallAndUninstallHooksWriteAndRemoveTheRegistryEntriesAndShortcuts()
        {
            const string run = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            var homeMono = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono");
            var homeMonoExisted = Directory.Exists(homeMono);
            var exitCodes = new System.Collections.Generic.List<int>();
            try
            {
                // the chain EntryPoint registers
                void Hooks(string hook)
                {
                    // Hook arguments are the hook name, then the version. Each hook run reports
                    // its exit code through exit.
                    var api = Create("", new[] { hook, "1.0.0" }, exitCodes.Add);
                    api.OnInitialInstall(_ => RegistryInstallationHandler.OnInstall())
                        .OnUninstall(_ => { RegistryInstallationHandler.OnUninstall(); api.RemoveAllShortcuts(); });
                }

                Hooks("--squirrel-install");
                Assert.That(Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\SyraVio", "ShowOnboardingInfo", null), Is.EqualTo(1));

                // Shortcuts go under the root's Desktop and Start Menu folders.
                Create("", new string[0], exitCodes.Add).CreateShortcuts();
                var shortcuts = new[] { Path.Combine(_root, "Desktop", "GameHub.url"), Path.Combine(_root, "Start Menu", "GameHub.url") };
                Assert.That(shortcuts.All(File.Exists), Is.True);
                // The Run value is set here so that uninstall can be seen removing it.
                Registry.SetValue(run, "Tobii GameHub", "\"GameHub.exe\" -hidden");

                Hooks("--squirrel-uninstall");

                Assert.That(Registry.GetValue(run, "Tobii GameHub", null), Is.Null);
                Assert.That(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\SyraVio"), Is.Null);
                Assert.That(shortcuts.Any(File.Exists), Is.False);
                // Each hook run exits once with 0; creating shortcuts adds no exit code.
                Assert.That(exitCodes, Is.EqualTo(new[] { 0, 0 }));

                // A throwing uninstall handler exits with -1.
                Create("", new[] { "--squirrel-uninstall", "1.0.0" }, exitCodes.Add).OnUninstall(_ => throw new IOException());
                Assert.That(exitCodes, Is.EqualTo(new[] { 0, 0, -1 }), "a failing hook exits with -1");
            }
            finally
            {
                // Runs even when an assertion fails, so the key never outlives the test.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\SyraVio", false);
                if (!homeMonoExisted && Directory.Exists(homeMono))
                    Directory.Delete(homeMono, true);
            }
        }

        private static InstallationApi Create(string feed, string[] arguments, Action<int> exit) =>
            new InstallationApi(() => new Squirrel.UpdateManager(feed), null, "GameHub.exe", arguments, exit, _ => null);
    }
}
