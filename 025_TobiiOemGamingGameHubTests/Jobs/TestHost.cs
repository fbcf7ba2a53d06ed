using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Autofac;
using Microsoft.Win32;
using NUnit.Framework;
using Tobii.Oem.Gaming.Common;
using Tobii.Oem.Gaming.Common.Input;
using Tobii.Oem.Gaming.GameHub.Games;
using Tobii.Oem.Gaming.InfiniteScreen.Core;

[assembly: AssemblyProduct("InfiniteScreenTests")]

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    /// <summary>
    /// Plays the host program: the test assembly becomes the entry assembly (the application code
    /// finds its folder and product name through it), application data and Mono's
    /// HKEY_LOCAL_MACHINE go to a temp folder, and what the tests add under the home folder
    /// (Mono's HKEY_CURRENT_USER, the games' documents) is removed at the end, as is the run's own
    /// home folder (the project's build gives each run one in the temp folder).
    /// </summary>
    [SetUpFixture]
    public class TestHost
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "oem-tests-" + Path.GetRandomFileName());
        public static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        private static readonly string[] UserKeys = { @"Software\InfiniteScreen", @"Software\Freetrack", @"Software\Microsoft" };
        private static readonly List<string> CreatedUserKeys = new List<string>();
        private static readonly List<string> CreatedHomePaths = new List<string>();
        private static readonly List<Process> Processes = new List<Process>();

        public static void Main()
        {
        }

        [OneTimeSetUp]
        public void SetUp()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", null);
            if (Assembly.GetEntryAssembly() == null)
            {
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(TestHost).Assembly.Location);
            }

            foreach (var key in UserKeys)
            {
                using (var existing = Registry.CurrentUser.OpenSubKey(key))
                {
                    if (existing == null)
                    {
                        CreatedUserKeys.Add(key);
                    }
                }
            }
        }

        [OneTimeTearDown]
        public void TearDown()
        {
            Processes.ForEach(p => { if (!p.HasExited) p.Kill(); });
            CreatedUserKeys.ForEach(key => Registry.CurrentUser.DeleteSubKeyTree(key, false));
            using (var run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
            {
                run?.DeleteValue("InfiniteScreen", false);
            }

            CreatedHomePaths.ForEach(path => { if (Directory.Exists(path)) Directory.Delete(path, true); });
            Directory.Delete(Root, true);
            if (Path.GetFileName(Home).StartsWith("oem-tests-home-") && Directory.Exists(Home))
            {
                Directory.Delete(Home, true);
            }
        }

        /// <summary>
        /// The container as the application builds it: CommonModule, CoreModule and the
        /// registrations the GUI adds (InfiniteScreenRegistryKey), with the input devices stood in
        /// for by FakeInput (DirectInput's XInput lookup asks WMI, which Mono lacks); extra
        /// registrations last.
        /// Each container gets empty application data unless it shares the previous one's.
        /// </summary>
        public static IContainer Build(Action<ContainerBuilder> extra = null, bool keepData = false)
        {
            if (!keepData)
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data", Path.GetRandomFileName()));
            }

            var builder = new ContainerBuilder();
            builder.RegisterModule<CommonModule>();
            builder.RegisterModule<CoreModule>();
            builder.RegisterType<InfiniteScreenRegistryKey>().AsSelf().SingleInstance();
            builder.RegisterType<FakeInput>().AsSelf().As<IKeyboard>().As<IMouse>().As<IXInputController>().As<IJoystick>().SingleInstance();
            extra?.Invoke(builder);
            return builder.Build();
        }

        /// <summary>A folder under the home folder, removed at the end when the tests made it.</summary>
        public static string HomePath(string relativePath)
        {
            var path = Path.Combine(Home, relativePath);
            var top = Path.Combine(Home, relativePath.Split('/')[0]);
            if (!Directory.Exists(top) && !CreatedHomePaths.Contains(top))
            {
                CreatedHomePaths.Add(top);
            }

            Directory.CreateDirectory(path);
            return path;
        }

        public static string TempPath(string relativePath)
        {
            var path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Starts a process named like a game: a copy of sleep under that name. cp writes the copy,
        /// so no handle of this process keeps the file open for writing when it is started.
        /// </summary>
        public static Process StartGameProcess(string processName)
        {
            var file = Path.Combine(TempPath("processes"), processName);
            using (var cp = Process.Start(new ProcessStartInfo("cp", "/bin/sleep \"" + file + "\"") { UseShellExecute = false }))
            {
                cp.WaitForExit();
            }

            var process = Process.Start(new ProcessStartInfo(file, "60") { UseShellExecute = false });
            Processes.Add(process);
            return process;
        }

        public static void EyeTrackerSamples(params string[] samples)
        {
            var file = Path.Combine(Root, "eyetracker-" + Path.GetRandomFileName());
            File.WriteAllLines(file, samples);
            Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", file);
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.Elapsed > TimeSpan.FromSeconds(seconds))
                {
                    return false;
                }

                Thread.Sleep(50);
            }

            return true;
        }
    }
}
