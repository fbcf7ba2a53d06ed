using Tobii.GameHub.Next.Core.Model;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.GameHub.Domain.Filtering
{
    public class SearchGameFilter : IGameFilter
    {
        public IReadOnlyList<string> SearchTerms { get; set; }

        public bool Filter(GameInfo info)
        {
            if (SearchTerms == null || !SearchTerms.Any())
            {
                return true;
            }

            // Every term must match some field, though each may match a different one. Fields and
            // terms are both lowercased, so matching ignores case.
            return SearchTerms.Select(term => term.ToLower()).All(searchFilter =>
            {
                var titleMatch = (info.Title ?? string.Empty).ToLower().Contains(searchFilter);

                var publisherMatch = info.Publishers?.Any(publisher => publisher.ToLower().Contains(searchFilter)) == true;
                var developerMatch = info.Developers?.Any(developer => developer.ToLower().Contains(searchFilter)) == true;

                var genreMatch = info.Genres?.Any(genre => genre.ToLower().Contains(searchFilter)) == true;

                return titleMatch || publisherMatch || developerMatch || genreMatch;
            });
        }
    }
}
