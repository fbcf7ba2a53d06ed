using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using AbreVinci.Embryo.App;
using Autofac;
using Tobii.GameHub.Core;
using Tobii.GameHub.Core.Process;
using Tobii.GameHub.Core.Registry;
using Tobii.GameHub.Domain.Hids;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.Input;
using Tobii.GameHub.Next.Infrastructure.Statistics;
using Tobii.GameHub.Tests.Next;
using Tobii.Gaming.Common.Net.Abstractions;

namespace Tobii.GameHub.Tests.Domain
{
    /// <summary>
    /// The game domain wired as the app's entry point wires it: the domain and games modules, with
    /// test registrations for what the infrastructure and app modules provide (processes, tracker,
    /// paths, the state store with its command handler over a temp folder).
    /// </summary>
    internal sealed class DomainHarness : Harness
    {
        public readonly FakeProcesses Processes = new();
        public readonly FakeTrackerController TrackerController = new();
        public readonly FakeConfigurationTool ConfigurationTool = new();
        public readonly IProgram<State, Message, Command> Program;
        /// <summary>
        /// The same scheduler drives the program and the command handler, so it is disposed only
        /// after both.
        /// </summary>
        private readonly EventLoopScheduler _scheduler = new();
        private IContainer _container;
        private CommandHandler _commandHandler;

        public DomainHarness() : base("domain-")
        {
            Program = AbreVinci.Embryo.App.Program
                .Create(Reducer.Init, Reducer.Update, _scheduler)
                .ApplyFilters(PassAll.Instance, PassAll.Instance);
        }

        /// <summary>
        /// Built on first use, so anything a test sets up before its first access to Container or
        /// Games is in place when the modules resolve.
        /// </summary>
        public IContainer Container => _container ??= Build();

        public ISupportedApplicationRepository Games => Container.Resolve<ISupportedApplicationRepository>();

        /// <summary>
        /// Single throws unless exactly one game of type T is listed.
        /// </summary>
        public T Game<T>() => Games.GetAll().OfType<T>().Single();

        /// <summary>
        /// Wait bounds the refresh, so a refresh that never finishes fails the test instead of
        /// hanging it.
        /// </summary>
        public void Refresh()
        {
            if (!Games.RefreshAsync().Wait(Wait)) throw new TimeoutException("refresh");
        }

        private IContainer Build()
        {
            // Runs before the container is built because RegisterAppModule hands the app module
            // the same program this handler serves.
            _commandHandler = CommandHandler(Program, new FakeEndpoint(), Root, _scheduler);

            var builder = new ContainerBuilder();
            builder.RegisterInstance(Log).As<ILogger>();
            // What the infrastructure module provides.
            builder.RegisterInstance(Processes).As<IProcessEventSource>().As<IGetRunningProcess>();
            builder.RegisterInstance(new FakeUninstallRegistry()).As<IApplicationUninstallRegistry>();
            builder.RegisterInstance(new FakeStatisticsRecorder()).As<IStatisticsRecorder>();
            builder.RegisterInstance(TrackerController).As<ITrackerController>();
            builder.RegisterInstance(new FakeTrackerHid()).As<ITobiiTrackerExtendedViewHid>();
            builder.RegisterInstance(new FakeHotkeyFactory()).As<IHotkeyFactory>();
            builder.RegisterInstance(ConfigurationTool).As<ITobiiConfigurationToolRegistryKey>();
            builder.RegisterModule<Tobii.GameHub.Domain.AutofacModule>();
            builder.RegisterModule<Tobii.GameHub.Games.AutofacModule>();
            RegisterAppModule(builder, Program);
            return builder.Build();
        }

        public override void Dispose()
        {
            // Components are disposed before the command handler and scheduler they use.
            try
            {
                _container?.Dispose();
                _commandHandler?.Dispose();
                _scheduler.Dispose();
            }
            finally
            {
                // The base cleanup runs even when one of the disposals above throws.
                base.Dispose();
            }
        }
    }

    internal sealed class FakeLogger : ILogger
    {
        /// <summary>
        /// Guarded by locking the list itself, since entries can arrive on threads other than the
        /// test's.
        /// </summary>
        public readonly List<(LogEntrySeverity Severity, string Message)> Entries = new();

        public void Write(LogEntrySeverity logEntrySeverity, string message)
        {
            lock (Entries) Entries.Add((logEntrySeverity, message));
        }

        /// <summary>
        /// The exception is dropped, so Has matches on severity and message text only.
        /// </summary>
        public void Write(LogEntrySeverity logEntrySeverity, Exception exception, string message) => Write(logEntrySeverity, message);

        public bool Has(LogEntrySeverity severity, string part)
        {
            // An ordinal, case-sensitive substring match against messages logged so far.
            lock (Entries) return Entries.Any(e => e.Severity == severity && e.Message.Contains(part));
        }
    }

    internal sealed class FakeProcess : IProcessInfo
    {
        public FakeProcess(string fullPath, ProcessBitness bitness = ProcessBitness.X64, int id = 0)
        {
            FullPath = fullPath;
            // File name without extension, the form GetProcessesByName compares against;
            // "C:\g\arma3.exe" gives "arma3".
            Name = Path.GetFileNameWithoutExtension(fullPath);
            Bitness = bitness;
            Id = id;
        }

        public int Id { get; }
        public string Name { get; }
        public string FullPath { get; }
        public ProcessBitness Bitness { get; }
        public void Refresh() { }
    }

    /// <summary>The process monitor: the test says which processes start and stop.</summary>
    internal sealed class FakeProcesses : IProcessEventSource, IGetRunningProcess
    {
        private readonly List<IProcessInfo> _running = new();

        public event EventHandler<ProcessStartedEventArgs> ProcessStarted;
        public event EventHandler<ProcessStoppedEventArgs> ProcessStopped;

        public void Start(IProcessInfo process)
        {
            // Listed before the event is raised, so handlers that query running processes already
            // see it.
            _running.Add(process);
            ProcessStarted?.Invoke(this, new ProcessStartedEventArgs(process));
        }

        public void Stop(IProcessInfo process)
        {
            // IProcessInfo has no value equality here, so Stop needs the instance that was
            // started; the event is raised even when nothing was removed.
            _running.Remove(process);
            ProcessStopped?.Invoke(this, new ProcessStoppedEventArgs(process));
        }

        public bool IsProcessRunning(string processName, string installDir) =>
            GetProcessesByName(processName).Any(p => p.FullPath.StartsWith(installDir));

        public bool IsProcessRunning(string processName) => GetProcessesByName(processName).Any();

        public IProcessInfo GetProcessInfo(string processName) => GetProcessesByName(processName).FirstOrDefault();

        /// <summary>
        /// A copy, so callers can enumerate while Start or Stop change the list.
        /// </summary>
        public IEnumerable<IProcessInfo> GetProcesses() => _running.ToList();

        public IEnumerable<IProcessInfo> GetProcessesByName(string processName) =>
            _running.Where(p => p.Name.Equals(processName, StringComparison.OrdinalIgnoreCase)).ToList();
    }

    internal sealed class FakeUninstallRegistry : IApplicationUninstallRegistry, IApplicationUninstallRegistryKey
    {
        /// <summary>
        /// Every display name resolves to this one key, and it never reports an install location.
        /// </summary>
        public IApplicationUninstallRegistryKey GetKeyForDisplayName(string uninstallDisplayName) => this;
        public string InstallLocation => null;
    }

    internal sealed class FakeTrackerController : ITrackerController
    {
        public IProcessInfo TrackedWindow;
        public void TrackWindowFor(IProcessInfo process) => TrackedWindow = process;
        public void StopTrackingWindow() => TrackedWindow = null;
    }

    internal sealed class FakeConfigurationTool : ITobiiConfigurationToolRegistryKey
    {
        /// <summary>
        /// Counts as installed exactly when a test has set Path.
        /// </summary>
        public bool IsInstalled => Path != null;
        public string Path { get; set; }
    }

    /// <summary>A connected tracker that reports the head at rest.</summary>
    internal sealed class FakeTrackerHid : ITobiiTrackerExtendedViewHid
    {
        /// <summary>
        /// All eight configuration ranges run from -1 to 1.
        /// </summary>
        private static readonly FloatRange Range = new(-1, 1);

        public FeatureConfiguration.ExtendedView DefaultConfiguration { get; } = new(Range, Range, Range, Range, Range, Range, Range, Range,
            new FeatureSettings.ExtendedView(true, true, 1, 1, 1, 1, false, true, false, true, true, false, false,
                null, null, null, null, null, null, null, EnableDisableHotkeyMode.Toggle, false, null));

        public string Name => "Tracker";
        public bool RequiresConfiguration => false;
        public HidConfigureResult Configure() => HidConfigureResult.Success;
        public bool CheckAvailability() => true;
        public void Activate(IProcessInfo processInfo = null) { }
        public void Deactivate() { }
        /// <summary>
        /// Every axis reads zero: the head at rest.
        /// </summary>
        public float YawDegrees => 0;
        public float PitchDegrees => 0;
        public float RollDegrees => 0;
        public float XMillimeters => 0;
        public float YMillimeters => 0;
        public float ZMillimeters => 0;
        public void Read() { }
        public bool ExtendedViewIsPaused() => false;
        public void SetExtendedViewPausedAfterRecentering() { }
        public void SetExtendedViewEnabled(bool isEnabled) { }
        public void UpdateExtendedViewSettings(FeatureSettings.ExtendedView settings) { }
        public void ResetExtendedViewTransform() { }
    }
}
