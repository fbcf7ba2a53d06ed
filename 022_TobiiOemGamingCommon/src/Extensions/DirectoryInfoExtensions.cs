/*
 * Reports whether a directory exists at this moment by refreshing cached state first; a null
 * directory yields false.
 */
using System.IO;

namespace Tobii.Oem.Gaming.Common.Extensions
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
