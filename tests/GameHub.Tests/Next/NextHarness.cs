using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Next.App.Controllers;
using Tobii.GameHub.Next.App.Services;
using Tobii.GameHub.Next.App.Statistics;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Infrastructure.FileSystem;
using Tobii.GameHub.Next.Infrastructure.FileSystem.Disk;
using Tobii.GameHub.Next.Infrastructure.Input;
using Tobii.GameHub.Next.Infrastructure.RestApi;
using Tobii.GameHub.Next.Infrastructure.Statistics;

namespace Tobii.GameHub.Tests.Next
{
    /// <summary>
    /// The state store wired as the desktop app's Autofac module wires it (program with filters,
    /// command handler, services over a temp folder, controllers, statistics monitor), on a virtual
    /// clock. The catalogue server is a local fake endpoint; hotkeys and the statistics upload are
    /// fakes.
    /// </summary>
    internal sealed class NextHarness : IDisposable
    {
        public static readonly GameId Game = new(21479);
        public static readonly GameId OtherGame = new(21662);
        private static readonly TimeSpan Wait = Harness.Wait;

        /// <summary>
        /// Each harness gets its own random temp folder, so tests never see each other's files.
        /// Dispose deletes it with everything in it.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "next-" + Path.GetRandomFileName());
        public readonly VirtualScheduler Scheduler = new();
        public readonly FakeEndpoint Endpoint = new();
        public readonly FakeHotkeyFactory Hotkeys = new();
        public readonly FakeStatisticsRecorder Statistics = new();
        public readonly List<Command> Commands = new();
        public readonly IProgram<State, Message, Command> Program;
        private readonly IDisposable[] _parts;

        public NextHarness(Action<string> prepare = null)
        {
            Directory.CreateDirectory(Root);
            // This runs after the folder exists but before anything is wired, so seeded files are
            // on disk when the first commands read them.
            prepare?.Invoke(Root);
            Program = AbreVinci.Embryo.App.Program
                .Create(Reducer.Init, Reducer.Update, Scheduler)
                .ApplyFilters(PassAll.Instance, PassAll.Instance);
            // Every part subscribes here, before the scheduler first runs, so none of them misses
            // the program's first messages or commands.
            _parts = new IDisposable[]
            {
                Harness.CommandHandler(Program, Endpoint, Root, Scheduler),
                new HotkeyController(Program, Program, Hotkeys),
                new SaveSettingsController(Program, Program, Scheduler, TimeSpan.FromSeconds(1)),
                new StatisticsMonitor(Program, Program, Program, Statistics, Scheduler, TimeSpan.FromSeconds(5)),
            };
            // Recorded after the handler has taken each command.
            Program.Commands.Subscribe(c => { lock (Commands) Commands.Add(c); });
            // The program starts when the (UI) scheduler first runs, after everything is wired; its
            // first command loads the last tracker capability.
            var started = Program.Messages.OfType<Message.OnLastTrackerCapabilityLoaded>().FirstAsync().Timeout(Wait).ToTask();
            // One tick is enough to run the work that is due now.
            Advance(TimeSpan.FromTicks(1));
            started.Wait();
        }

        public string SettingsPath => Path.Combine(Root, "Settings");

        private IDirectoryAccessor SettingsDirectory(IFileSystem fileSystem) => fileSystem.AccessDirectory(SettingsPath);

        public State State => Program.States.FirstAsync().Wait();

        public void Advance(TimeSpan by) => Scheduler.Advance(by);

        /// <summary>Dispatches and waits until the state satisfies until.</summary>
        public State Dispatch(Message message, Func<State, bool> until = null)
        {
            Program.DispatchMessage(message);
            return WaitFor(until ?? (_ => true));
        }

        /// <summary>
        /// With the timeout, a condition that never holds fails the test with a TimeoutException
        /// instead of blocking forever.
        /// </summary>
        public State WaitFor(Func<State, bool> until) => Program.States.Where(until).FirstAsync().Timeout(Wait).Wait();

        /// <summary>Dispatches and waits for the first message of type T that follows.</summary>
        public T Expect<T>(Message message) where T : Message
        {
            // This subscribes before dispatching, so a reply sent while dispatching is still
            // caught.
            var next = Program.Messages.OfType<T>().FirstAsync().Timeout(Wait).ToTask();
            Program.DispatchMessage(message);
            return next.Result;
        }

        public int CommandCount<T>() where T : Command
        {
            lock (Commands) return Commands.OfType<T>().Count();
        }

        /// <summary>
        /// Every game gets the same two features. With no profile ids, CurrentProfileId is null;
        /// otherwise the first id is current. For example, Settings(Game, true, a, b) gives
        /// ProfileIds [a, b] with a current.
        /// </summary>
        public static GameSettings Settings(GameId id, bool aimAtGaze = true, params GameSettingsProfileId[] profileIds) =>
            new(id, ImmutableHashSet<string>.Empty, true,
                ImmutableDictionary<FeatureId, FeatureSettings>.Empty
                    .Add(FeatureId.UnityAimAtGaze, new FeatureSettings.UnityAimAtGaze(aimAtGaze))
                    .Add(FeatureId.ThirdPersonCamera, new FeatureSettings.ThirdPersonCamera(true, true, 75f, true, true)),
                profileIds.ToImmutableArray<GameSettingsProfileId>(), profileIds.Length > 0 ? profileIds[0] : null);

        /// <summary>Seeds settings for the game (and OtherGame), selects the game and waits for its profiles.</summary>
        public State SelectGame(params GameSettingsProfileId[] profileIds)
        {
            // OtherGame is seeded as well, so tests can check that state for one game leaves the
            // other alone.
            Dispatch(new Message.SetDefaultSettings(ImmutableArray.Create(Settings(Game, true, profileIds), Settings(OtherGame))),
                s => s.GameSettings.ContainsKey(Game));
            // Waiting on the profile count finishes at once when no ids are given, because the
            // count is then zero.
            return Dispatch(new Message.SelectGame(Game),
                s => s.SelectedGameId == Game && s.GameSettingsProfiles.Count == profileIds.Length);
        }

        /// <summary>Writes a profile file the way the app saves them.</summary>
        public GameSettingsProfileId WriteProfile(string name, bool aimAtGaze, HotkeySettings hotkey = null)
        {
            // A fresh Guid per call keeps two profiles written in one test from sharing a file.
            var id = new GameSettingsProfileId(Guid.NewGuid());
            var profile = new GameSettingsProfile(id, Game, name, hotkey, Settings(Game, aimAtGaze).FeatureSettings);
            // The real service is used with version 3.0, so the file has the layout and "$version"
            // the app itself writes.
            new GameSettingsService(SettingsDirectory(new DiskFileSystem()), new Version(3, 0), new DiskFileSystem())
                .SaveProfileAsync(profile).Wait();
            return id;
        }

        public void WriteSettings(GameSettings settings) =>
            new GameSettingsService(SettingsDirectory(new DiskFileSystem()), new Version(3, 0), new DiskFileSystem())
                .SaveGameSettingsAsync(settings).Wait();

        public static Toast ShownToast(State state, GameId gameId) =>
            state.ToastState.ToastIdsByGameId.TryGetValue(gameId, out var ids) ? state.ToastState.Toasts[ids.Peek()] : null;

        public static void Eventually(Func<bool> condition) => Harness.Eventually(condition, "the condition");

        public void Dispose()
        {
            // The controllers and handler stop first, so nothing is left writing into the folder
            // as it is deleted.
            foreach (var part in _parts)
                part.Dispose();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Identity filters, so every message and command reaches the store unchanged.
    /// </summary>
    internal sealed class PassAll : IMessageFilter<Message>, ICommandFilter<Command>
    {
        public static readonly PassAll Instance = new();
        public Message FilterMessage(Message message) => message;
        public Command FilterCommand(Command command) => command;
    }

    /// <summary>A virtual clock that other threads may schedule on while the test advances it.</summary>
    internal sealed class VirtualScheduler : IScheduler
    {
        private readonly HistoricalScheduler _inner = new();
        private readonly object _gate = new();

        public DateTimeOffset Now { get { lock (_gate) return _inner.Now; } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            lock (_gate) return _inner.Schedule(state, (_, s) => action(this, s));
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            lock (_gate) return _inner.Schedule(state, dueTime, (_, s) => action(this, s));
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            lock (_gate) return _inner.Schedule(state, dueTime, (_, s) => action(this, s));
        }

        public void Advance(TimeSpan by)
        {
            lock (_gate) _inner.AdvanceBy(by);
        }
    }

    /// <summary>
    /// The endpoint is its own response. A null Content makes IsSuccess false, which stands for a
    /// failed request. Calls is counted with Interlocked because the handler may call from another
    /// thread.
    /// </summary>
    internal sealed class FakeEndpoint : IRestApiEndpoint, IRestApiResponse
    {
        public string Content;
        public int Calls;
        public string Url => "http://127.0.0.1/catalogue";
        public IReadOnlyDictionary<string, string> Headers => new Dictionary<string, string>();
        public bool IsSuccess => Content != null;

        public Task<IRestApiResponse> GetAsync(string queryString = null)
        {
            Interlocked.Increment(ref Calls);
            return Task.FromResult<IRestApiResponse>(this);
        }

        public Task<string> ReadContentAsStringAsync() => Task.FromResult(Content);
    }

    internal sealed class FakeHotkeyFactory : IHotkeyFactory
    {
        /// <summary>
        /// Holds the hotkeys that have been created and not yet disposed. Tests count them to see
        /// which bindings are registered.
        /// </summary>
        public readonly List<FakeHotkey> Live = new();

        public IHotkey CreateHotkey(HotkeySettings settings)
        {
            var hotkey = new FakeHotkey(settings, this);
            lock (Live) Live.Add(hotkey);
            return hotkey;
        }

        internal sealed class FakeHotkey : IHotkey
        {
            private readonly FakeHotkeyFactory _owner;
            public FakeHotkey(HotkeySettings settings, FakeHotkeyFactory owner) { Settings = settings; _owner = owner; }
            public HotkeySettings Settings { get; }
            public bool Enabled { get; set; }
            public event EventHandler<HotkeyTriggeredEventArgs> HotkeyTriggered;
            public void Press() => HotkeyTriggered?.Invoke(this, new HotkeyTriggeredEventArgs(false));
            public void Dispose() { lock (_owner.Live) _owner.Live.Remove(this); }
        }
    }

    internal sealed class FakeStatisticsRecorder : IStatisticsRecorder
    {
        /// <summary>
        /// Locked because the statistics monitor records from scheduler threads while tests read.
        /// </summary>
        public readonly List<(string Key, object[] Arguments)> Records = new();

        public void Record(string key, params object[] arguments)
        {
            lock (Records) Records.Add((key, arguments));
        }

        public (string Key, object[] Arguments)[] Find(string key)
        {
            lock (Records) return Records.Where(r => r.Key == key).ToArray();
        }
    }
}
