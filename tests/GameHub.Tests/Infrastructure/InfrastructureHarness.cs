using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AbreVinci.Embryo.App;
using Autofac;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Tests.Next;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Squirrel.Net;
using Tobii.Gaming.Squirrel.Net.Internal;

namespace Tobii.GameHub.Tests.Infrastructure
{
    /// <summary>
    /// The modules as the app's entry point registers them (infrastructure, domain, games), with test
    /// registrations for what the app module provides (paths, toggles, the state store and its command
    /// handler over a temp folder, the adapters, the UI's hotkey suspension). The tracker and gamepad
    /// stand-ins read the temp files the tests write.
    /// </summary>
    internal sealed class InfrastructureHarness : Harness
    {
        public readonly Suspension HotkeySuspension = new();
        public readonly IProgram<State, Message, Command> Program;
        private readonly EventLoopScheduler _scheduler = new();
        private IContainer _container;
        private IDisposable _commandHandler;

        public InfrastructureHarness() : base("infra-")
        {
            Program = AbreVinci.Embryo.App.Program
                .Create(Reducer.Init, Reducer.Update, _scheduler)
                .ApplyFilters(PassAll.Instance, PassAll.Instance);
        }

        public IContainer Container => _container ??= Build();

        public T Resolve<T>() => Container.Resolve<T>();

        public State WaitFor(Func<State, bool> until) => Program.States.Where(until).FirstAsync().Timeout(Wait).Wait();

        private IContainer Build()
        {
            _commandHandler = CommandHandler(Program, new FakeEndpoint(), Root, _scheduler);

            var builder = new ContainerBuilder();
            // What the entry point registers before the modules.
            builder.RegisterInstance(Log).As<ILogger>();
            builder.RegisterInstance(new InstallationApi(() => new Squirrel.UpdateManager(Root), Log, "GameHub.exe", new string[0], _ => { }, _ => Task.CompletedTask))
                .As<IInstallationApi>();
            builder.RegisterModule<Tobii.GameHub.Infrastructure.AutofacModule>();
            builder.RegisterModule<Tobii.GameHub.Domain.AutofacModule>();
            builder.RegisterModule<Tobii.GameHub.Games.AutofacModule>();
            RegisterAppModule(builder, Program);
            builder.RegisterInstance(HotkeySuspension).As<IHotkeySuspension>();
            return builder.Build();
        }

        public override void Dispose()
        {
            _container?.Dispose();
            _commandHandler?.Dispose();
            _scheduler.Dispose();
            base.Dispose();
        }

        /// <summary>The app's text-box focus suspension (WPF) as a switch.</summary>
        internal sealed class Suspension : IHotkeySuspension
        {
            public bool AreHotkeysSuspended { get; set; }
        }
    }
}
