/*
 * Runs the delayed-dispatch command: the scheduler calls Dispatch with the given message once the
 * delay has passed, and this method returns without waiting.
 */
using System;
using System.Reactive.Concurrency;
using AbreVinci.Embryo.Core;

namespace Tobii.GameHub.Next.Core.Effects {
    public static class SchedulerEffects {
        public static void DelayedDispatch(EffectContext<IScheduler, Message> context, Message messageToDispatch,
            TimeSpan delay) {
            context.Service.Schedule(delay, () => context.Dispatch(messageToDispatch));
        }
    }
}
