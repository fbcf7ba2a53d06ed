using Harmony;
using UnityEngine;

namespace EyeTrackingPlugin;

/// <summary>
/// The plug-in's start, called by the game once it is loaded: attaches the settings the desktop app shares, applies
/// the patches, and creates the features, each on the game object it works on once that object exists.
/// </summary>
public partial class EyeTrackingPluginManager : MonoBehaviour
{
    private static HarmonyInstance _harmony;

    /// <summary>
    /// Starts the plug-in. The desktop app shares the settings under the name of the game's folder in its mods
    /// folder, the folder this plug-in is loaded from; settingsName overrides it.
    /// </summary>
    public static EyeTrackingPluginManager Init(string settingsName = null)
    {
        SettingsManager.SharedMemoryFileName = settingsName ??
            new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(typeof(EyeTrackingPluginManager).Assembly.Location)).Name;
        SettingsManager.GetSettings();

        if (_harmony == null)
        {
            _harmony = HarmonyInstance.Create("EyeTrackingPlugin");
            _harmony.PatchAll(typeof(EyeTrackingPluginManager).Assembly);
        }

        var manager = new GameObject("EyeTrackingPluginManager").AddComponent<EyeTrackingPluginManager>();
        manager.gameObject.AddComponent<TobiiPopup>();
        manager.AttachFeatures();
        Tobii.GameInspector.GameInspector.InitInspectorInRelease();
        return manager;
    }

    private void Update()
    {
        AttachFeatures();
    }

    /// <summary>Per game (EyeTrackingPluginManager.Games.cs of each game's project): adds the features to the game's
    /// objects as they appear.</summary>
    partial void AttachFeatures();
}
