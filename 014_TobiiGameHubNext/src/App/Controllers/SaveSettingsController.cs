/*
 * Dispatches SaveGameSettings with a game's id once that game's settings have changed and then
 * stayed unchanged for throttleDuration on the given scheduler.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using AbreVinci.Embryo.App;
using AbreVinci.Embryo.Core;
using AbreVinci.Embryo.ReactiveUI;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.App.Controllers
{
    public class SaveSettingsController : IDisposable
    {
        private readonly IDisposable _subscription;

        public SaveSettingsController(IStateSubject<State> stateSubject, IMessageDispatcher<Message> messageDispatcher, IScheduler scheduler, TimeSpan throttleDuration)
        {
            // Per game, Skip(1) drops the first value seen, so only later changes can cause a
            // save, and Throttle waits out a burst of edits.
            _subscription = stateSubject.States
                .SelectDistinct(s => s.GameSettings)
                .SelectElementsByKey(s => s.Values, s => s.Id, o => o.DistinctUntilChanged().Skip(1).Throttle(throttleDuration, scheduler))
                .Subscribe(s => messageDispatcher.DispatchMessage(new Message.SaveGameSettings(s.Id)));
        }

        public void Dispose() => _subscription.Dispose();
    }
}
