using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Tobii.GameHub.Next
{
    /// <summary>
    /// Helpers that run the same operators independently per key, so one key's throttling or
    /// distinct filtering does not affect another's.
    /// </summary>
    public static class RxExtensions
    {
        /// <summary>
        ///   Creates a new observable sequence where each item has been transformed by the "select" function.
        ///   The transformed item is then used to create a key by passing it to the "selectKey" function.
        ///   The original item is then routed to an observable sequence with a matching key.
        ///
        ///   A new observable sequence is created for each unique key.Each item is emitted to the sequence
        ///   of its key and the "applyOperators" function is applied to the sequence. The sequences will
        ///   begin at the first value emitted with the key. Once all values with that key has been emitted
        ///   the sequences ends with a "OnComplete". Any "OnError" in the source sequence will propagate to
        ///   all sequences.
        ///
        ///   The results of applying all operators are merged into one sequence which is then returned.
        /// </summary>
        public static IObservable<TContent> SelectByKey<TSource, TKey, TContent>(
            this IObservable<TSource> observable,
            Func<TSource, TContent> select,
            Func<TContent, TKey> selectKey,
            Func<IObservable<TContent>, IObservable<TContent>> applyOperators)
        {
            // Groups are never disposed early, so every key seen stays open until the source
            // completes; keep keys bounded.
            return
                observable
                    .Select(select)
                    .GroupBy(selectKey)
                    .SelectMany(g => applyOperators(g));
        }

        /// <summary>
        ///   Creates a new observable sequence where each element has been selected by the "selectElements" function.
        ///   Each selected element is then used to create a key by passing it to the "selectKey" function.
        ///   The selected element is then routed to an observable sequence with a matching key.
        ///
        ///   A new observable sequence is created for each unique key. Each element is emitted to the
        ///   sequence of its key and the "applyOperators" function is applied to the sequence. The
        ///   sequences will begin at the first value emitted with the key. Once all values with that key
        ///   has been emitted the sequences ends with a "OnComplete". Any "OnError" in the source sequence
        ///   will propagate to all sequences.
        ///
        ///   The results of applying all operators are merged into one sequence which is then returned.
        /// </summary>
        public static IObservable<TElement> SelectElementsByKey<TSource, TKey, TElement>(
            this IObservable<TSource> observable,
            Func<TSource, IEnumerable<TElement>> selectElements,
            Func<TElement, TKey> selectKey,
            Func<IObservable<TElement>, IObservable<TElement>> applyOperators)
        {
            // An empty element set from a source item emits nothing and opens no group.
            return
                observable
                    .SelectMany(selectElements)
                    .GroupBy(selectKey)
                    .SelectMany(g => applyOperators(g));
        }
    }
}
