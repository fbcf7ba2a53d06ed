/*
 * Wraps three message round trips as awaitable calls: running migrations, loading all game
 * settings and setting defaults. Each call stores a TaskCompletionSource in its own field,
 * dispatches a request message, awaits the source and then clears the field. One of three
 * subscriptions, held together in a CompositeDisposable, completes the matching source when its
 * message is seen. The loaded settings are cached in a field shared by a subscription and
 * LoadGameSettingsAsync, and Dispose ends all three subscriptions.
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
    public class GameSettingsAdapter : IGameSettingsAdapter, IDisposable
    {
        private readonly IMessageDispatcher<Message> _messageDispatcher;
        private readonly IDisposable _subscription;
        /// <summary>
        /// Each of these three is non-null only while its call awaits a reply. A second call made
        /// in that window returns at once and sends no request.
        /// </summary>
        private TaskCompletionSource<bool> _activeMigrationOperation;
        private TaskCompletionSource<bool> _activeLoadSettingsOperation;
        private TaskCompletionSource<bool> _activeSetDefaultSettingsOperation;
        private IImmutableList<GameSettings> _gameSettings;

        public GameSettingsAdapter(IMessageSubject<Message> messageSubject, IMessageDispatcher<Message> messageDispatcher)
        {
            _messageDispatcher = messageDispatcher;
            _gameSettings = ImmutableArray<GameSettings>.Empty;

            var subscription = new CompositeDisposable();
            subscription.Add(messageSubject.Messages.OfType<Message.OnRunMigrationsCompleted>().Subscribe(_ =>
            {
                // TrySetResult, unlike SetResult, does nothing when the source is already
                // completed, so a repeated reply does not throw.
                _activeMigrationOperation?.TrySetResult(true);
            }));
            subscription.Add(messageSubject.Messages.OfType<Message.OnLoadAllGameSettingsCompleted>().Subscribe(
                message =>
                {
                    _gameSettings = message.GameSettings;
                    _activeLoadSettingsOperation?.TrySetResult(true);
                }));
            // Completion here is signalled by a SetDefaultSettings message appearing on the
            // stream, which is the same message type the call dispatches.
            subscription.Add(messageSubject.Messages.OfType<Message.SetDefaultSettings>().Subscribe(_ =>
            {
                _activeSetDefaultSettingsOperation?.TrySetResult(true);
            }));
            _subscription = subscription;
        }


        public async Task RunMigrationsAsync()
        {
            if (_activeMigrationOperation != null)
            {
                return;
            }

            _activeMigrationOperation = new TaskCompletionSource<bool>();
            _messageDispatcher.DispatchMessage(new Message.RunMigrations());
            await _activeMigrationOperation.Task;
            _activeMigrationOperation = null;
        }

        public async Task<IImmutableList<GameSettings>> LoadGameSettingsAsync()
        {
            if (_activeLoadSettingsOperation != null)
            {
                // While a load is pending, the caller gets the cached list, which is empty before
                // the first reply.
                return _gameSettings;
            }

            _activeLoadSettingsOperation = new TaskCompletionSource<bool>();
            _messageDispatcher.DispatchMessage(new Message.LoadAllGameSettings());
            await _activeLoadSettingsOperation.Task;
            _activeLoadSettingsOperation = null;
            return _gameSettings;
        }

        public async Task SetDefaultSettingsAsync(IImmutableList<GameSettings> defaultSettings)
        {
            if (_activeSetDefaultSettingsOperation != null)
            {
                return;
            }

            _activeSetDefaultSettingsOperation = new TaskCompletionSource<bool>();
            _messageDispatcher.DispatchMessage(new Message.SetDefaultSettings(defaultSettings));
            await _activeSetDefaultSettingsOperation.Task;
            _activeSetDefaultSettingsOperation = null;
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }
    }
}
