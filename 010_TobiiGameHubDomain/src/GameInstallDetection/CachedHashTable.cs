/*
 * Memoizes an IEqualizer<T>: each distinct input is processed once and its result kept in a
 * dictionary, so a later call with an equal input returns the stored output without calling the
 * equalizer.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public class CachedHashTable<T>
    {
        private readonly IEqualizer<T> _equalizer;
        private readonly Dictionary<T, T> _equalizedCache = new Dictionary<T, T>();

        public CachedHashTable(IEqualizer<T> equalizer)
        {
            _equalizer = equalizer;
        }

        /// <summary>
        /// A null input throws, because Dictionary rejects null keys.
        /// </summary>
        public T Hash(T input)
        {
            T output;
            if (!_equalizedCache.TryGetValue(input, out output))
            {
                output = _equalizer.Process(input);
                _equalizedCache.Add(input, output);
            }
            return output;
        }
    }
}
