/*
 * Tracker status reducers: while no tracker is connected the last known capability is kept in
 * state, and a capability change is persisted through a save command.
 */
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.Actions {
    public static class TrackerStatusActions {
        public static ActionContext<State, Command> OnTrackerStatusChanged(this ActionContext<State, Command> context,
            TrackerStatus trackerStatus) {
            var state = context.State;
            if (!trackerStatus.IsAnyTrackerConnected) {
                // A disconnect keeps the previous capability, so it never counts as a change and
                // triggers no save.
                trackerStatus = trackerStatus with
                    {Capability = state.TrackerStatus.Capability};
            }

            var newState = state with {TrackerStatus = trackerStatus};

            // Example: with capability A in state and a connected tracker reporting B, state gets
            // B and B is saved.
            if (trackerStatus.Capability != state.TrackerStatus.Capability) {
                return context.WithState(newState)
                    .WithCommand(new Command.SaveLastTrackerCapabilityAsync(trackerStatus.Capability));
            }
            else {
                return context.WithState(newState);
            }
        }

        public static ActionContext<State, Command>
            OnLastTrackerCapabilityLoaded(this ActionContext<State, Command> context,
                TrackerCapability trackerCapability) {
            var state = context.State;
            // A connected tracker's own capability takes precedence, and the stored value only
            // fills in while none is connected.
            if (!state.TrackerStatus.IsAnyTrackerConnected) {
                var newState = state with {
                    TrackerStatus =
                        state.TrackerStatus with {Capability = trackerCapability}
                };
                return context.WithState(newState);
            }
            else {
                return context;
            }
        }
    }
}
