/*
 * After LookAtTarget.Update runs, and while the FlashlightAtGaze setting is on, eases the
 * flashlight target toward the point where the gaze ray through the extended camera hits. The
 * smoothed position lives in one static field shared by every instance. Without a fresh, valid
 * gaze sample, the target is set back to that stored position.
 */
using Harmony;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    /// <summary>
    /// Patch for LookAtTarget.Update to move to flashlight target to look at position.
    /// </summary>
    [HarmonyPatch(typeof(LookAtTarget), "Update")]
    public class LookAtTargetUpdatePatch
    {
        /// <summary>
        /// Seeded from the first flashlight target seen. It stays null, and seeding is retried,
        /// while that target is null.
        /// </summary>
        private static Vector3? _flashlightPosition;

        /// <summary>
        /// Prefix letting the original Update run.
        /// </summary>
        public static bool Prefix(LookAtTarget __instance)
        {
            return true;
        }

        /// <summary>
        /// Postfix updating flashlight target position.
        /// </summary>
        public static void Postfix(LookAtTarget __instance)
        {
            if (!SettingsManager.GetSettings().FlashlightAtGaze.Enabled)
                return;

            var extendedView = EyeTrackingPluginManager.ExtendedView;
            if (!_flashlightPosition.HasValue)
                _flashlightPosition = __instance.flashlightTarget?.position;

            Vector3? targetPosition = _flashlightPosition;
            var gazePoint = TobiiAPI.GetGazePoint();
            if (gazePoint.IsValid && !Utils.IsStale(gazePoint) && __instance.flashlightTarget != null && extendedView != null)
            {
                var ray = extendedView.CameraWithExtendedView.ScreenPointToRay(gazePoint.Screen);
                // Fallback when the raycast hits nothing on lookAtMask: the point at maxDistance
                // along the gaze ray.
                targetPosition = ray.origin + ray.direction * Utils.GetPrivateField<float>(__instance, "maxDistance");

                if (Physics.Raycast(ray, out var hit, Utils.GetPrivateField<float>(__instance, "maxDistance"),
                    Utils.GetPrivateField<LayerMask>(__instance, "lookAtMask")))
                    targetPosition = hit.point;
            }

            if (targetPosition.HasValue)
            {
                // Moves Time.deltaTime*5 of the remaining distance each frame. At 60 fps that is
                // about 8% per frame, so the light trails the gaze instead of jumping.
                _flashlightPosition = Vector3.Lerp(_flashlightPosition.Value, targetPosition.Value,
                    Time.deltaTime * 5f);
                __instance.flashlightTarget.position = _flashlightPosition.Value;
            }
        }
    }
}
