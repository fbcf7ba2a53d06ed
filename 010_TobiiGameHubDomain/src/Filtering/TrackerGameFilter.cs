/*
 * Leaves the pass or fail decision for each game entirely to the configured TrackerCapability's
 * IsGameCompatible check.
 */
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.Filtering
{
    public class TrackerGameFilter : IGameFilter
    {
        public TrackerCapability TrackerCapability { get; set; }

        public bool Filter(GameInfo info)
        {
            return TrackerCapability.IsGameCompatible(info);
        }
    }
}
