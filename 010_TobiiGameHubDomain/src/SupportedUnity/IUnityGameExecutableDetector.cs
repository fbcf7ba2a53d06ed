/*
 * Decides whether a directory shows a Unity fingerprint, given the game's process names.
 */
using System.Collections.Generic;
using System.IO;

namespace Tobii.GameHub.Domain.SupportedUnity
{
    public interface IUnityGameExecutableDetector
    {
        bool FindUnityFingerPrint(DirectoryInfo dir, IEnumerable<string> processNames);
    }
}
