/*
 * Produces random filler words, titles, descriptions, texts and past dates from one shared
 * generator, picking words from a placeholder paragraph split on spaces and punctuation.
 */
using System;
using System.Text;

namespace Tobii.Oem.Gaming.GameHub.Domain
{
    internal static class Generate
    {
        private static DateTime _longTimeAgo = new DateTime(2000, 1, 1);

        /// <summary>
        /// Seeded from the clock's millisecond part, so at most a thousand different sequences can
        /// occur.
        /// </summary>
        private static readonly Random _random = new Random(DateTime.Now.Millisecond);
        private static string _lorum = @"Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum";

        private static readonly char[] _delimiterChars = { ' ', ',', '.', ':' };
        private static readonly string[] _words = _lorum.Split(_delimiterChars);

        public static string Word()
        {
            return CombineWords(0, 1);
        }

        public static string Title()
        {
            return CombineWords(1, 4);
        }

        public static string Description()
        {
            return CombineWords(5, 30);
        }

        public static string Text()
        {
            return CombineWords(50, 200);
        }

        private static string CombineWords(int min, int max)
        {
            // Random.Next excludes its upper bound, so Title yields 1 to 3 words and Description 5
            // to 29, and each word is followed by one space.
            var count = _random.Next(min, max);
            var stringBuilder = new StringBuilder();

            for (var i = 0; i < count; i++)
            {
                stringBuilder.Append(string.Format("{0} ", _words[_random.Next(75)]));
            }

            return stringBuilder.ToString();
        }

        public static DateTime SomeTimeAgo()
        {
            // Subtracts between 10 and 999 whole days from the current time.
            return DateTime.Now.Subtract(TimeSpan.FromDays(_random.Next(10, 1000)));
        }

        public static DateTime DateAfter(DateTime date)
        {
            var start = date.Subtract(_longTimeAgo).TotalDays;
            var end = DateTime.Now.Subtract(_longTimeAgo).TotalDays;

            // Picks a whole-day offset from the fixed base date that lies between the given date
            // and today, with today excluded. If the date is 10 days after the base and today is
            // 20 days after, the result falls 10 to 19 days after the base. A date later than
            // today makes Next throw.
            return _longTimeAgo.AddDays(_random.Next((int)start, (int)end));
        }

        public static int AnyNumberBetweenZeroAndHundred()
        {
            return _random.Next(0, 100);
        }
    }
}
