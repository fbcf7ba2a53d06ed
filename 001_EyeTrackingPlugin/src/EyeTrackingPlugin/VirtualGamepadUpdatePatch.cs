/*
 * After VirtualGamepad.Update, while a first-person extended view exists and the pad reads player
 * input, rebuilds movement input relative to the un-turned camera's heading, so looking around
 * with the extended view does not steer movement.
 */
using Harmony;
using UnityEngine;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(VirtualGamepad), "Update")]
    public class VirtualGamepadUpdatePatch
    {
        public static void Postfix(VirtualGamepad __instance)
        {
            var extendedView = EyeTrackingPluginManager.ExtendedViewFirstPerson;
            if (extendedView != null && Utils.GetPrivateField<bool>(__instance, "readPlayerInput"))
            {
                var playerInput = PlayerInput.ProcessMovementInput();
                var x = playerInput.x;
                var y = playerInput.y;

                Vector3 up = Vector3.up;
                Vector3 fpcForwardVector = extendedView.CameraWithoutExtendedView.transform.forward;
                // Removing the vertical part flattens forward onto the ground plane. Normalizing
                // keeps input strength independent of camera pitch.
                Vector3 upOrthogonalFpcForwardVector =
                    fpcForwardVector - Vector3.Project(fpcForwardVector, up);
                upOrthogonalFpcForwardVector.Normalize();
                Vector3 fpcRightVector = Vector3.Cross(up, upOrthogonalFpcForwardVector);
                var mag = playerInput.magnitude;

                // Direction comes from the flattened axes, and length from the raw input
                // magnitude.
                __instance.movementInput = (y * upOrthogonalFpcForwardVector + x * fpcRightVector).normalized * mag;
            }
        }
    }
}
