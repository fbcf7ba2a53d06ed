/*
 * A plain class holding one settable GazeViewMode value.
 */
using Tobii.Oem.Gaming.InfiniteScreen.Core.Enums;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers.Stubs
{
    internal class SetttingsTargetForTest
    {
        public GazeViewMode Mode { get; set; }
    }
}
