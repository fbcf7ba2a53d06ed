/*
 * Reads options from the process command line on every property access, without caching.
 * Environment.GetCommandLineArgs includes the program path as its first element, which is scanned
 * like any other argument.
 */
using System;
using System.Linq;

namespace Tobii.GameHub.Domain.Utils
{
    public static class CommandLineArguments
    {
        private const string ShowGameArg = "-showGame";
        public const string ZeroVersion = "-ZeroVersion";
        public const string Hidden = "-hidden";
        private const string TestLocalizationArg = "-testLocalization";

        public static int? ShowGame
        {
            get
            {
                var args = Environment.GetCommandLineArgs();
                for (var i = 0; i < args.Length; i++)
                {
                    // The flag match ignores case and needs a following argument; if that argument
                    // is not an integer the scan goes on, so "-showGame x -showGame 5" yields 5.
                    if (args[i].Equals(ShowGameArg, StringComparison.OrdinalIgnoreCase) && i < args.Length - 1)
                    {
                        if (int.TryParse(args[i + 1], out var showGame))
                        {
                            return showGame;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Enumerable.Contains on strings uses ordinal, case-sensitive equality, unlike the two
        /// scanned flags.
        /// </summary>
        public static bool IsVersionZero => Environment.GetCommandLineArgs().Contains(ZeroVersion);
        public static bool IsHidden => Environment.GetCommandLineArgs().Contains(Hidden);
        public static string TestLocalization
        {
            get
            {
                var args = Environment.GetCommandLineArgs();
                for (var i = 0; i < args.Length; i++)
                {
                    if (args[i].Equals(TestLocalizationArg, StringComparison.OrdinalIgnoreCase))
                    {
                        // Returns whatever follows the flag, even another flag; a flag in last
                        // position gives an empty string and an absent flag gives null.
                        if (i < args.Length - 1) return args[i + 1];
                        return string.Empty; //Empty arg
                    }
                }
                return null;
            }
        }

    }
}
