/*
 * Harmony patch that temporarily rotates the main camera by the ExtendedViewFirstPerson rotation
 * while MarkerPanel.Update runs, then restores its saved local rotation.
 */
using Harmony;
using UnityEngine;

namespace EyeTrackingPlugin;

[HarmonyPatch(typeof(MarkerPanel))]
[HarmonyPatch("Update")]
public class MarkerPanelUpdatePatch
{
    /// <summary>
    /// One static slot, shared by all instances, that carries the rotation from Prefix to Postfix.
    /// </summary>
    private static Quaternion _oldCameraRotation;

    public static bool Prefix(MarkerPanel __instance)
    {
        if (Camera.main != null && ExtendedViewFirstPerson.Instance != null)
        {
            _oldCameraRotation = Camera.main.transform.localRotation;
            ExtendedViewFirstPerson.Instance.PublicRotate(Camera.main.transform);
        }
        
        // Returning true lets the original Update run.
        return true;
    }
    
    public static void Postfix(MarkerPanel __instance)
    {
        if (Camera.main != null && ExtendedViewFirstPerson.Instance != null)
        {
            // Restores only under the same check as Prefix.
            Camera.main.transform.localRotation = _oldCameraRotation;
        }
    }
}
