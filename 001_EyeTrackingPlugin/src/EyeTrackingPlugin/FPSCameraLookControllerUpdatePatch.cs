/*
 * Wraps FPSCameraLookController.Update so that the look controller always works on the camera
 * rotation without the extended-view offset. The Postfix stores the rotation Update produced, then
 * turns the camera by the extended view. On the next frame the Prefix puts that stored rotation
 * back before Update runs, and also sets the extended view's limits from the controller's own
 * angle limits. The state lives in static fields shared by all instances, and _previousController
 * ensures that a rotation is restored only to the controller it came from.
 */
using Harmony;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    /*
    Extends the ability to look around on first person view
    */
    [HarmonyPatch(typeof(FPSCameraLookController))]
    [HarmonyPatch("Update")]
    public class FPSCameraLookControllerUpdatePatch
    {
        static Quaternion _previousRotation;
        static bool _hasRotated;
        static FPSCameraLookController _previousController;
        
        public static bool Prefix(FPSCameraLookController __instance, ref Vector2 __state)
        {

            var extendedView = __instance.gameObject.GetComponent<ExtendedViewFirstPerson>();
            if (extendedView == null)
            {
                // Added on first use so each look controller gets its own extended-view component.
                extendedView = __instance.gameObject.AddComponent<ExtendedViewFirstPerson>();
            }
            
            // While the controller is forced to look somewhere, limits are left alone and no
            // rotation is restored.
            if (!__instance.forceLook && !Utils.GetPrivateField<bool>(__instance, "forceLooking"))
            {
                // The horizontal limits are relative to the last yaw, so minAngleH -60 with a
                // stored yaw of 30 gives a local minimum of -90.
                extendedView.MinimumRotationLocalAngles.y = __instance.minAngleH - _previousRotation.eulerAngles.y;
                extendedView.MaximumRotationLocalAngles.y = __instance.maxAngleH - _previousRotation.eulerAngles.y;
                extendedView.MinimumRotationWorldAnglesX = __instance.minAngleV;
                extendedView.MaximumRotationWorldAnglesX = __instance.maxAngleV;

                if (_hasRotated && _previousController == __instance)
                {
                    // Undoes last frame's gaze rotation so Update starts from the controller's own
                    // result.
                    __instance.targetCamera.transform.rotation = _previousRotation;
                }
            }
            
            return true;
        }
        
        public static void Postfix(FPSCameraLookController __instance, Vector2 __state)
        {
            
            var extendedView = __instance.gameObject.GetComponent<ExtendedViewFirstPerson>();
            
            if (extendedView == null) return;
            
            if (!__instance.forceLook && !Utils.GetPrivateField<bool>(__instance, "forceLooking")) {
                
                // Captured before Rotate so that the next Prefix restores the rotation without the
                // gaze offset.
                _previousRotation = __instance.targetCamera.transform.rotation;
                
                extendedView.Rotate(__instance.targetCamera, 1f, default(Vector3), true);
                
                _hasRotated = true;
                _previousController = __instance;
            }
            else
            {
                // Cleared so the next Prefix does not restore a rotation that is out of date.
                _hasRotated = false;
            }
        }
    }
}
