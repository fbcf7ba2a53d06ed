/*
 * Passes every game when Features is null or empty; otherwise only games whose non-null Features
 * list contains at least one selected feature exactly.
 */
using System.Collections.Generic;
using System.Linq;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.Filtering
{
    public class FeatureGameFilter : IGameFilter
    {
        public IReadOnlyList<string> Features { get; set; }

        public bool Filter(GameInfo info)
        {
            if (Features == null || !Features.Any())
            {
                return true;
            }

            return info.Features?.Any(feature => Features.Contains(feature)) == true;
        }
    }
}
