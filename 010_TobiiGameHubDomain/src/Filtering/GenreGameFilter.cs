/*
 * Passes every game when Genres is null or empty; otherwise only games whose non-null Genres list
 * contains at least one selected genre exactly.
 */
using Tobii.GameHub.Next.Core.Model;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.GameHub.Domain.Filtering
{
    public class GenreGameFilter : IGameFilter
    {
        public IReadOnlyList<string> Genres { get; set; }

        public bool Filter(GameInfo info)
        {
            if (Genres == null || !Genres.Any())
            {
                return true;
            }

            return info.Genres?.Any(genre => Genres.Contains(genre)) == true;
        }
    }
}
