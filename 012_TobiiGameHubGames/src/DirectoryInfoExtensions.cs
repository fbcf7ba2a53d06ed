/*
 * Tells whether a directory exists on disk right now, refreshing its cached state first; null
 * gives false.
 */
using System.IO;

namespace Tobii.GameHub.Games
{
    public static class DirectoryInfoExtensions
    {
        public static bool ExistsNow(this DirectoryInfo directory)
        {
            if (directory != null)
            {
                directory.Refresh();
                return directory.Exists;
            }

            return false;
        }
    }
}
