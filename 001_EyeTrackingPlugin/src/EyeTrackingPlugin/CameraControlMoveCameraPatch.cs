/*
 * Before CameraControl.MoveCamera runs, adds the change in the first-person extended view's yaw
 * and pitch since the previous call to the camera's private input velocity, then lets the original
 * method run.
 */
using Harmony;
using UnityEngine;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(CameraControl), "MoveCamera")]
    public class CameraControlMoveCameraPatch
    {
        public static float LastPitch;

        public static float LastYaw;

        public static bool Prefix(CameraControl __instance)
        {
            var extendedView = EyeTrackingPluginManager.ExtendedViewFirstPerson;
            if (extendedView != null)
            {
                var currentInputVelocity = Utils.GetPrivateField<Vector3>(__instance, "inputVelocity");
                var rotationSpeed = __instance.rotationSpeed;
                if (rotationSpeed > 0)
                {
                    // The change is divided by rotationSpeed: yaw going from 10 to 13 at speed 30
                    // adds 0.1 to x. Pitch change is subtracted from y.
                    currentInputVelocity.x += (extendedView.Yaw - LastYaw) / rotationSpeed;
                    currentInputVelocity.y -= (extendedView.Pitch - LastPitch) / rotationSpeed;
                }

                Utils.SetPrivateField(__instance, "inputVelocity", currentInputVelocity);
                // These are stored even when rotationSpeed is not positive, so that change is
                // dropped rather than carried into a later call.
                LastYaw = extendedView.Yaw;
                LastPitch = extendedView.Pitch;
            }

            return true;
        }
    }
}
