using SDG.Unturned;
using UnityEngine;

namespace EyeTrackingPlugin
{
    /// <summary>
    /// Unturned's features: the extended view on the weapon camera, the camera under the main camera.
    /// </summary>
    public partial class EyeTrackingPluginManager
    {
        partial void AttachFeatures()
        {
            var main = MainCamera.instance;
            if (main == null) return;
            foreach (var camera in main.GetComponentsInChildren<Camera>())
            {
                if (camera != main && camera.GetComponent<ExtendedViewModelCamera>() == null)
                {
                    camera.gameObject.AddComponent<ExtendedViewModelCamera>();
                }
            }
        }
    }
}
