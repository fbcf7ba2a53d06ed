/*
 * Strips the extended-view yaw from the game camera while UpdateMovement runs, so movement uses
 * the camera's heading without the head-tracking offset, and restores it afterwards.
 */
using Harmony;
using System.Reflection.Emit;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(PlayerController))]
    [HarmonyPatch("UpdateMovement")]
    public class PlayerControllerUpdateMovementPatch
    {
        /// <summary>
        /// Set by the prefix and written back by the postfix, so both must run as a pair.
        /// </summary>
        static Quaternion _rot;

        public static bool Prefix(PlayerController __instance)
        {
            if (GameCamera.Instance == null)
                return true;
            _rot = GameCamera.Instance.transform.rotation;

            // Prevent unwanted turning toward look-at vector
            var view = EyeTrackingPluginManager.ExtendedView;
            if (view != null)
            {
                var rot = _rot.eulerAngles;
                // Example: camera yaw 90 with view yaw 15 gives 75 during the movement update.
                rot.y -= view.Yaw;
                if (GameCamera.Instance != null)
                    GameCamera.Instance.transform.rotation = Quaternion.Euler(rot);
            }
            return true;
        }

        public static void Postfix(PlayerController __instance)
        {
            if (GameCamera.Instance != null)
                GameCamera.Instance.transform.rotation = _rot;
        }
    }
}
