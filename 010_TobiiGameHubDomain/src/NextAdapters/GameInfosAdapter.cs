/*
 * Turns the message-based game-info load into an awaitable call. LoadGameInfosAsync dispatches a
 * LoadGameInfos message and waits on a TaskCompletionSource. The constructor's subscription
 * completes that source when an OnGameInfosLoaded message arrives, after storing the list that the
 * call then returns. Dispose ends the subscription.
 */
using System;
using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AbreVinci.Embryo.App;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.NextAdapters
{
    public class GameInfosAdapter : IGameInfosAdapter, IDisposable
    {
        private readonly IMessageDispatcher<Message> _messageDispatcher;
        private readonly IDisposable _subscription;
        private TaskCompletionSource<bool> _activeRefreshOperation;
        private IImmutableList<GameInfo> _gameInfos;

        public GameInfosAdapter(IMessageSubject<Message> messageSubject, IMessageDispatcher<Message> messageDispatcher)
        {
            _messageDispatcher = messageDispatcher;
            _gameInfos = ImmutableArray<GameInfo>.Empty;

            _subscription = messageSubject.Messages.OfType<Message.OnGameInfosLoaded>().Subscribe(message =>
            {
                _gameInfos = message.GameInfos;
                _activeRefreshOperation?.TrySetResult(true);
            });
        }

        public async Task<IImmutableList<GameInfo>> LoadGameInfosAsync()
        {
            // A load is already pending, so the caller gets the last stored list at once without
            // waiting. Before the first reply that list is empty.
            if (_activeRefreshOperation != null)
            {
                return _gameInfos;
            }

            // The source is created before dispatching, so a reply delivered during
            // DispatchMessage still finds it and completes it.
            _activeRefreshOperation = new TaskCompletionSource<bool>();
            _messageDispatcher.DispatchMessage(new Message.LoadGameInfos());
            await _activeRefreshOperation.Task;
            _activeRefreshOperation = null;
            return _gameInfos;
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }
    }
}
