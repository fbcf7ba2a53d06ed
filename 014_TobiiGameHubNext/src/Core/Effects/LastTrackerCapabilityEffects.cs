/*
 * Effects for the stored tracker capability: loading reads it from the service and dispatches
 * OnLastTrackerCapabilityLoaded with the result, while saving only writes it and dispatches
 * nothing.
 */
using System.Threading.Tasks;
using AbreVinci.Embryo.Core;
using Tobii.GameHub.Next.Core.Model;
using Tobii.GameHub.Next.Core.ServiceInterfaces;

namespace Tobii.GameHub.Next.Core.Effects {
    public static class LastTrackerCapabilityEffects {
        public static Task LoadLastTrackerCapabilityAsync(
            EffectContext<ILastTrackerCapabilityService, Message> context) =>
            context.ExecuteAsync(service => service.LoadAsync(),
                onResult: (TrackerCapability capability) => new Message.OnLastTrackerCapabilityLoaded(capability));

        public static Task SaveLastTrackerCapabilityAsync(
            EffectContext<ILastTrackerCapabilityService, Message> context,
            TrackerCapability trackerCapability) =>
            context.ExecuteAsync(service => service.SaveAsync(trackerCapability));
    }
}
