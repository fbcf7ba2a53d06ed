using System.IO;

namespace Tobii.GameHub.Domain
{
    public static class PathUtils
    {
        /// <summary>
        /// Replaces each character that is not allowed in a file name with '_'. It throws on a null
        /// name.
        /// </summary>
        public static string GenerateSafeFolderName(string name)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            foreach (char invalidChar in invalidChars)
            {
                name = name.Replace(invalidChar, '_');
            }
            return name;
        }
    }
}
