/*
 * LINQ-style helpers for sequences: an emptiness test, conversion to a set, a per-item action, and
 * selection of the last N items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tobii.Gaming.Common.Net.Extensions
{
    public static class IEnumerableExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> self)
        {
            // Count() enumerates the whole sequence unless it is a collection, so an endless
            // sequence never returns.
            return self.Count().Equals(0);
        }

        public static HashSet<TValue> ToSet<TValue>(this IEnumerable<TValue> self)
        {
            var hashSet = new HashSet<TValue>();

            foreach (var value in self)
            {
                // Duplicates are dropped by HashSet.Add, which uses the default equality comparer.
                hashSet.Add(value);
            }

            return hashSet;
        }

        public static void ForEach<TValue>(this IEnumerable<TValue> self, Action<TValue> action)
        {
            // A null sequence is a no-op rather than an error, unlike the other helpers here.
            if (self == null)
            {
                return;
            }

            foreach (var value in self)
            {
                action(value);
            }
        }

        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> enumerable, int numberOfLastItems)
        {
            // Materializes the sequence once, so Count and Skip work on the same snapshot.
            var items = enumerable.ToList();
            // With 5 items, asking for the last 3 gives Skip(2); asking for 10 skips 0 and returns
            // all 5; a negative count skips more than Count and returns nothing.
            return items.Skip(Math.Max(0, items.Count - numberOfLastItems));
        }
    }
}
