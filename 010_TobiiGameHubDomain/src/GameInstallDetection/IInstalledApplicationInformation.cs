/*
 * An installed application's name and a mutable list of install paths, which Merge extends.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public interface IInstalledApplicationInformation
    {
        string Name { get; }
        List<string> InstallPath { get; }
    }
}
