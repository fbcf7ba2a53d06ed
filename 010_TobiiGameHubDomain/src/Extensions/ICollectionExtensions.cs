/*
 * Adds items to a collection, skipping any already present by Contains, including repeats within
 * items.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Domain.Extensions
{
    public static class ICollectionExtensions
    {
        public static void AddUnique<T>(this ICollection<T> self, ICollection<T> items)
        {
            foreach (var item in items)
                if (!self.Contains(item))
                    self.Add(item);
        }
    }
}
