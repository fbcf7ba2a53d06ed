// Stands in for AbreVinci.Embryo.App (the store program: dispatch, filter, reduce, publish),
// written from the callers in this repository.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using AbreVinci.Embryo.Core;

namespace AbreVinci.Embryo.App
{
    public interface IStateSubject<TState>
    {
        /// <summary>Replays the latest state to each new subscriber.</summary>
        IObservable<TState> States { get; }
    }

    public interface IMessageSubject<TMessage>
    {
        /// <summary>Every dispatched message after filtering, before it is reduced.</summary>
        IObservable<TMessage> Messages { get; }
    }

    public interface ICommandSubject<TCommand>
    {
        IObservable<TCommand> Commands { get; }
    }

    public interface IMessageDispatcher<TMessage>
    {
        void DispatchMessage(TMessage message);
    }

    public interface IMessageFilter<TMessage>
    {
        TMessage FilterMessage(TMessage message);
    }

    /// <summary>
    /// Returning null drops the command.
    /// </summary>
    public interface ICommandFilter<TCommand>
    {
        TCommand FilterCommand(TCommand command);
    }

    public interface IProgram<TState, TMessage, TCommand> :
        IStateSubject<TState>, IMessageSubject<TMessage>, ICommandSubject<TCommand>, IMessageDispatcher<TMessage>
    {
    }

    public static class Program
    {
        /// <summary>
        /// update is a method (ActionContext, message) => ActionContext; its message type is taken from
        /// the filters given to ApplyFilters.
        /// </summary>
        public static ProgramBuilder<TState, TCommand> Create<TState, TCommand>(
            Func<ActionContext<TState, TCommand>> init, Delegate update, IScheduler scheduler)
            => new(init, update, scheduler);

        public static IProgram<TState, TMessage, TCommand> ApplyFilters<TState, TMessage, TCommand>(
            this ProgramBuilder<TState, TCommand> builder,
            IMessageFilter<TMessage> messageFilter,
            ICommandFilter<TCommand> commandFilter)
            => new Program<TState, TMessage, TCommand>(builder.Init,
                (Func<ActionContext<TState, TCommand>, TMessage, ActionContext<TState, TCommand>>)builder.Update,
                builder.Scheduler, messageFilter, commandFilter);
    }

    public sealed class ProgramBuilder<TState, TCommand>
    {
        internal ProgramBuilder(Func<ActionContext<TState, TCommand>> init, Delegate update, IScheduler scheduler)
        {
            Init = init;
            Update = update;
            Scheduler = scheduler;
        }

        internal Func<ActionContext<TState, TCommand>> Init { get; }
        internal Delegate Update { get; }
        internal IScheduler Scheduler { get; }
    }

    /// <summary>
    /// Init runs when the scheduler first gets to it, so handlers created right after the program
    /// still see its commands. Messages are handled one at a time: a dispatch made while another is
    /// being handled (from any thread, or from inside a subscriber) is queued and handled next by the
    /// thread already handling messages.
    /// </summary>
    public sealed class Program<TState, TMessage, TCommand> : IProgram<TState, TMessage, TCommand>
    {
        private readonly Func<ActionContext<TState, TCommand>, TMessage, ActionContext<TState, TCommand>> _update;
        private readonly IMessageFilter<TMessage> _messageFilter;
        private readonly ICommandFilter<TCommand> _commandFilter;
        private readonly ReplaySubject<TState> _states = new(1);
        private readonly Subject<TMessage> _messages = new();
        private readonly Subject<TCommand> _commands = new();
        private readonly Queue<TMessage> _queue = new();
        private readonly object _gate = new();
        private bool _started;
        private bool _handling;
        private TState _state;

        internal Program(
            Func<ActionContext<TState, TCommand>> init,
            Func<ActionContext<TState, TCommand>, TMessage, ActionContext<TState, TCommand>> update,
            IScheduler scheduler,
            IMessageFilter<TMessage> messageFilter,
            ICommandFilter<TCommand> commandFilter)
        {
            _update = update;
            _messageFilter = messageFilter;
            _commandFilter = commandFilter;
            scheduler.Schedule(() =>
            {
                lock (_gate)
                    _handling = true;
                try
                {
                    Publish(init());
                }
                finally
                {
                    lock (_gate)
                        _started = true;
                }

                HandleQueued();
            });
        }

        public IObservable<TState> States => _states;

        public IObservable<TMessage> Messages => _messages;

        public IObservable<TCommand> Commands => _commands;

        public void DispatchMessage(TMessage message)
        {
            lock (_gate)
            {
                _queue.Enqueue(message);
                if (_handling || !_started)
                    return;
                _handling = true;
            }

            HandleQueued();
        }

        private void HandleQueued()
        {
            var done = false;
            try
            {
                while (true)
                {
                    TMessage message;
                    lock (_gate)
                    {
                        if (_queue.Count == 0)
                        {
                            _handling = false;
                            done = true;
                            return;
                        }

                        message = _queue.Dequeue();
                    }

                    message = _messageFilter.FilterMessage(message);
                    if (message == null)
                        continue;
                    _messages.OnNext(message);
                    Publish(_update(new ActionContext<TState, TCommand>(_state), message));
                }
            }
            finally
            {
                // A throwing reducer or subscriber must not leave the queue stuck.
                if (!done)
                    lock (_gate)
                        _handling = false;
            }
        }

        private void Publish(ActionContext<TState, TCommand> context)
        {
            _state = context.State;
            _states.OnNext(_state);
            foreach (var command in context.Commands)
            {
                var filtered = _commandFilter.FilterCommand(command);
                if (filtered != null)
                    _commands.OnNext(filtered);
            }
        }
    }
}
