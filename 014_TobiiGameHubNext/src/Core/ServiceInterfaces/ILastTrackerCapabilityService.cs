/*
 * Async contract to load and save a single TrackerCapability value.
 */
using System.Threading.Tasks;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Next.Core.ServiceInterfaces
{
    public interface ILastTrackerCapabilityService
    {
        Task<TrackerCapability> LoadAsync();
        Task SaveAsync(TrackerCapability trackerCapability);
    }
}
