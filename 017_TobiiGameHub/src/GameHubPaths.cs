/*
 * Computes the app's storage locations under the user's local application data folder and moves
 * settings over from an older location. Static paths serve code that runs before the container
 * exists, such as the logger setup and install hooks. The instance gives the rest of the app
 * directory accessors for cache, settings and embedded content. Migration copies the old settings
 * tree once, regroups per-game profile files and makes sure the logs folder exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Configuration;
using Tobii.GameHub.Core;
using Tobii.GameHub.Next.Infrastructure.FileSystem;
using Tobii.GameHub.Next.Infrastructure.FileSystem.EmbeddedResource;

namespace Tobii.GameHub
{
  public class GameHubPaths : IGameHubPaths
  {
    private const string DataFolderName = "SyraVioData";
    private const string SettingsFolderName = "Settings";
    private const string LogsFolderName = "Logs";

    private static readonly string LocalApplicationDataDirectoryPath =
      Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        DataFolderName);
    private static readonly string SettingsDirectoryPath =
      Path.Combine(LocalApplicationDataDirectoryPath, SettingsFolderName);

    public static string LogsDirectoryPath => Path.Combine(LocalApplicationDataDirectoryPath, LogsFolderName);

    public GameHubPaths(IFileSystem fileSystem)
    {
      CacheDirectory = fileSystem.AccessDirectory(Path.Combine(LocalApplicationDataDirectoryPath, "cache"));
      // Embedded content is read from resources of the assembly that defines IFileSystem, under
      // the given resource prefix, not from disk.
      EmbeddedContentDirectory = new EmbeddedResourceFileSystem(typeof(IFileSystem).Assembly, "Tobii.GameHub.Next").AccessDirectory("Content");
      SettingsDirectory = fileSystem.AccessDirectory(SettingsDirectoryPath);
    }

    public IDirectoryAccessor CacheDirectory { get; }
    public IDirectoryAccessor SettingsDirectory { get; }
    public IReadOnlyDirectoryAccessor EmbeddedContentDirectory { get; }

    public string UnityGameModsDirectoryPath
    {
      get
      {
        // The app setting overrides the location; any non-null value, even an empty one, is
        // returned as is.
        var environmentPath = ConfigurationManager.AppSettings["UNITYGAMEMODLAUNCHER_FOLDER"];
        if (environmentPath != null)
        {
          return environmentPath;
        }

        // Otherwise the Plugins folder beside the executable is used. With no entry assembly,
        // GetDirectoryName receives null and returns null, so the path becomes .\Plugins relative
        // to the working directory.
        var exeFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
        return Path.Combine(exeFolder ?? ".", "Plugins");
      }
    }

    public string FreeTrackDirectoryPath => Path.Combine(LocalApplicationDataDirectoryPath, "FreeTrackClient");

    public static void MigrateSettingsFromOldPath()
    {
      var standardSettingsLocation = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Publishers",
        "j9ea20k37yd2w",
        "Game Hub",
        "Settings_V2");
      // Runs only when the new settings folder is missing and the old one exists, so later
      // installs or updates neither copy again nor replace settings already in the new folder.
      if (!Directory.Exists(SettingsDirectoryPath) && Directory.Exists(standardSettingsLocation))
      {
        // copy the whole settings folder from the old installation folder into the local app data folder
        CopyDirectoryRecursive(standardSettingsLocation, SettingsDirectoryPath);
        MigrateProfilesIntoProfilesSubDirectory();
      }

      // The logs folder is created whether or not a migration took place.
      if (!Directory.Exists(LogsDirectoryPath))
      {
        Directory.CreateDirectory(LogsDirectoryPath);
      }
    }

    /// <summary>
    /// Depth-first copy: the files of each folder are copied first, then each subfolder is copied
    /// the same way.
    /// </summary>
    private static void CopyDirectoryRecursive(string sourceDir, string destinationDir)
    {
      var dir = new DirectoryInfo(sourceDir);

      // Create the destination directory
      Directory.CreateDirectory(destinationDir);

      // Get all files and copy them
      foreach (var file in dir.GetFiles())
      {
        var filePath = Path.Combine(destinationDir, file.Name);
        file.CopyTo(filePath);
      }

      // Recursively copy the subdirectories
      foreach (var subDir in dir.GetDirectories())
      {
        var dirPath = Path.Combine(destinationDir, subDir.Name);
        CopyDirectoryRecursive(subDir.FullName, dirPath);
      }
    }

    private static void MigrateProfilesIntoProfilesSubDirectory()
    {
      var settingsDirInfo = new DirectoryInfo(SettingsDirectoryPath);
      foreach (var gameSettingsDirectory in settingsDirInfo.GetDirectories())
      {
        var gameSettingsFiles = gameSettingsDirectory.GetFiles("*.json");
        // In each game folder, JSON files other than settings.json move into a Profiles subfolder,
        // but only when settings.json is present along with at least one other JSON file. Example:
        // settings.json, a.json and b.json leave settings.json in place and move a.json and
        // b.json; a folder holding only settings.json is untouched.
        if (gameSettingsFiles.Any(f => f.Name == "settings.json") && gameSettingsFiles.Length > 1)
        {
          var profilesDir = Path.Combine(gameSettingsDirectory.FullName, "Profiles");
          Directory.CreateDirectory(profilesDir);

          foreach (var file in gameSettingsFiles.Where(f => f.Name != "settings.json"))
          {
            File.Move(file.FullName, Path.Combine(profilesDir, file.Name));
          }
        }
      }
    }
  }
}
