using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;


namespace Tobii.GameHub.Domain.Utils
{
    public static class FileDeployer
    {
        /// <summary>
        /// MD5 here only compares file contents; the hash is returned as a byte array.
        /// </summary>
        public static IEnumerable<byte> ComputeFileHash(string filePath)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filePath))
                {
                    return md5.ComputeHash(stream);
                }
            }
        }

        /// <summary>
        /// An existing destination is moved to a .bak file first, so only the latest previous
        /// version is kept.
        /// </summary>
        public static void CopyFileAndCreateFolder(string sourcePath, string destination)
        {

            if (File.Exists(destination))
            {
                // Currently keeping previous version of file as backup on client
                if (File.Exists(destination + ".bak"))
                {
                    File.Delete(destination + ".bak");
                }
                File.Move(destination, destination + ".bak");
            }

            var destinationFolder = Path.GetDirectoryName(destination);

            // A destination with no directory part yields null or empty and is copied as is.
            if (!string.IsNullOrEmpty(destinationFolder) && !Directory.Exists(destinationFolder))
                Directory.CreateDirectory(destinationFolder);

            // Overwrite is allowed, though the old file has already been moved away at this point.
            File.Copy(sourcePath, destination, true);
        }
    }
}
