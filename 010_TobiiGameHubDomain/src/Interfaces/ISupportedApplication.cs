/*
 * A game the hub supports, combining its GameInfo, install directories, watched process names,
 * supported features and settings. It raises IsProcessRunningChanged and UserDataChanged. Settings
 * come in through OnGameSettingsLoaded and go out through GetGameSettings, and AreSettingsLoaded
 * is a settable flag alongside them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tobii.GameHub.Next.Core.Model;

namespace Tobii.GameHub.Domain.Interfaces
{
    public interface ISupportedApplication
    {
        GameInfo GameInfo { get; set; }
        string ImportantNote { get; }
        List<string> InstallDirectoryPaths { get; }
        bool IsInstalled { get; }
        bool TrySetInstallLocation(DirectoryInfo gameDirectory);

        event Action IsProcessRunningChanged;
        IEnumerable<string> ProcessNames { get; }
        bool IsProcessRunning { get; }

        bool IsDirty { get; }
        event Action<bool> UserDataChanged;

        IEnumerable<IFeature> SupportedFeatures { get; }

        bool AreSettingsLoaded { get; set; }

        GameSettings GetGameSettings();

        void OnGameSettingsLoaded(GameSettings settings);

        void RefreshInstallLocations();

        bool IsEnabled { get; set; }
        bool IsActivated { get; }
        void Activate();
    }
}
