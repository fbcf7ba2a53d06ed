/*
 * A name fixed at construction plus an initially empty, mutable list of install folders that
 * detectors append to, so one name can carry several folders.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public class InstalledGameInfo : IInstalledApplicationInformation
    {
        public InstalledGameInfo(string name)
        {
            Name = name;
            InstallPath = new List<string>();
        }

        public string Name { get; }
        public List<string> InstallPath { get; }
    }
}
