/*
 * Reads the -hidden switch from the process arguments; the match is exact and case-sensitive, so
 * -Hidden does not count.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui
{
    using System;
    using System.Linq;

    public static class CommandLineArguments
    {
        public const string Hidden = "-hidden";

        public static bool ShowAtStartup => !HideAtStartup;

        public static bool HideAtStartup => Environment.GetCommandLineArgs().Contains(Hidden);
    }
}
