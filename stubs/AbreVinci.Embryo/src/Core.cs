// Stands in for AbreVinci.Embryo.Core (state store primitives): ActionContext, EffectContext and the
// observable helpers, written from the callers in this repository.
using System;
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace AbreVinci.Embryo.Core
{
    /// <summary>
    /// The state after an action plus the commands it queued, in the order queued.
    /// </summary>
    public sealed class ActionContext<TState, TCommand>
    {
        public ActionContext(TState state) : this(state, ImmutableList<TCommand>.Empty)
        {
        }

        private ActionContext(TState state, IImmutableList<TCommand> commands)
        {
            State = state;
            Commands = commands;
        }

        public TState State { get; }

        public IImmutableList<TCommand> Commands { get; }

        public ActionContext<TState, TCommand> WithState(TState state) => new(state, Commands);

        public ActionContext<TState, TCommand> WithCommand(TCommand command) => new(State, Commands.Add(command));
    }

    public class EffectContext<TMessage>
    {
        private readonly Action<TMessage> _dispatch;

        public EffectContext(Action<TMessage> dispatch)
        {
            _dispatch = dispatch;
        }

        public void Dispatch(TMessage message) => _dispatch(message);
    }

    /// <summary>
    /// Runs an effect against a service and dispatches the message made from its outcome. A failure
    /// without an onError is swallowed, so nothing is thrown back into the command stream.
    /// </summary>
    public class EffectContext<TService, TMessage> : EffectContext<TMessage>
    {
        public EffectContext(TService service, Action<TMessage> dispatch) : base(dispatch)
        {
            Service = service;
        }

        public TService Service { get; }

        public async Task ExecuteAsync<TResult>(Func<TService, Task<TResult>> action,
            Func<TResult, TMessage> onSuccess, Func<Exception, TMessage> onError = null)
        {
            TResult result;
            try
            {
                result = await action(Service);
            }
            catch (Exception exception)
            {
                if (onError != null)
                    Dispatch(onError(exception));
                return;
            }

            Dispatch(onSuccess(result));
        }

        public Task ExecuteAsync<TResult>(Func<TService, Task<TResult>> action, Func<TResult, TMessage> onResult)
            => ExecuteAsync(action, onResult, null);

        public async Task ExecuteAsync(Func<TService, Task> action, Func<TMessage> onSuccess = null,
            Func<Exception, TMessage> onError = null)
        {
            try
            {
                await action(Service);
            }
            catch (Exception exception)
            {
                if (onError != null)
                    Dispatch(onError(exception));
                return;
            }

            if (onSuccess != null)
                Dispatch(onSuccess());
        }

        public void Execute(Action<TService> action, Func<TMessage> onSuccess, Func<Exception, TMessage> onError)
        {
            try
            {
                action(Service);
            }
            catch (Exception exception)
            {
                if (onError != null)
                    Dispatch(onError(exception));
                return;
            }

            if (onSuccess != null)
                Dispatch(onSuccess());
        }
    }

    public static class ObservableExtensions
    {
        public static IObservable<TResult> SelectNotNull<TSource, TResult>(this IObservable<TSource> source,
            Func<TSource, TResult> selector) where TResult : class
            => source.Select(selector).Where(r => r != null);

        public static IObservable<TResult> SelectNotNull<TSource, TResult>(this IObservable<TSource> source,
            Func<TSource, TResult?> selector) where TResult : struct
            => source.Select(selector).Where(r => r.HasValue).Select(r => r.Value);

        public static IObservable<TResult> SelectDistinct<TSource, TResult>(this IObservable<TSource> source,
            Func<TSource, TResult> selector)
            => source.Select(selector).DistinctUntilChanged();
    }
}

/// <summary>
/// Marks a closed record union; the generator it stood for added no members that this code uses.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class GenerateCoproductAttribute : Attribute
{
}
