/*
 * Pairs a release version number with the URI it can be downloaded from.
 */
using System;

namespace Tobii.Oem.Gaming.Common
{
    public class DownloadableVersion
    {
        /// <summary>
        /// Leaves DownloadUrl null, for a version that has no download.
        /// </summary>
        public DownloadableVersion(Version version)
        {
            Version = version;
        }

        public DownloadableVersion(Version version, Uri downloadUrl)
        {
            Version = version;
            DownloadUrl = downloadUrl;
        }

        public Uri DownloadUrl { get; private set; }

        public Version Version { get; private set; }
    }

}
