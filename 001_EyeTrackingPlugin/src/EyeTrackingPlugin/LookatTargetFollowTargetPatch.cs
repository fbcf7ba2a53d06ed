/*
 * Points the flashlight at the gaze point while LookatTarget.FollowTarget runs, when
 * FlashlightAtGaze is enabled. The Prefix records the target's real position. It then moves a
 * smoothed static aim point toward the place where a ray from the extended-view camera, through
 * the gaze point on screen, meets the scene, and sets the target there. The Postfix puts the
 * recorded position back, so the target is moved only for the length of FollowTarget. The aim
 * point persists across calls and is seeded once from the target's position.
 */
using Harmony;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    /*
    Points the flashlight at the gaze point
    */
    [HarmonyPatch(typeof(LookatTarget))]
    [HarmonyPatch("FollowTarget")]
    public static class LookatTargetFollowTargetPatch
    {
        private static ExtendedViewObserverCamera _extendedViewObserverCamera;

        private static Vector3? _flashlightPosition;
        private static Vector3? _originalFlashlightPosition;
        
        private static ExtendedViewObserverCamera ExtendedViewObserverCamera
        {
            get
            {
                // Found lazily from the observer camera and cached; it stays null until that
                // camera and component exist.
                return _extendedViewObserverCamera != null ? _extendedViewObserverCamera : _extendedViewObserverCamera = VisualEffect.instance?.observerCamera?.GetComponent<ExtendedViewObserverCamera>();
            }
        }

        public static bool Prefix(LookatTarget __instance)
        {
            if (!SettingsManager.GetSettings().FlashlightAtGaze.Enabled) 
                return true;
            
            const bool result = true;

            Transform target = Utils.GetPrivateField<Transform>(__instance, "target");
            
            _originalFlashlightPosition = target?.position;
            
            // Seeded only on the first call; later calls keep smoothing from the last aim point.
            if (!_flashlightPosition.HasValue)
                _flashlightPosition = target?.position;

            // Without a recent gaze this equals the current aim point, so the Lerp below leaves it
            // unchanged.
            Vector3? newFlashlightPosition = _flashlightPosition;

            GazePoint gp = TobiiAPI.GetGazePoint();
            if (gp.IsRecent() && target != null)
            {
                Ray ray = ExtendedViewObserverCamera.CameraWithExtendedView.ScreenPointToRay(gp.Screen);

                // Falls back to a point 1000 units along the ray when nothing is hit.
                newFlashlightPosition = ray.origin + ray.direction * 1000;

                RaycastHit hit;
                int playerLayer = PlayerController.instance.gameObject.layer;
                // Clears the player's layer bit from the controller's mask, so the ray passes
                // through the player.
                int hitMask = (int)ObserverController.instance.hitMask & ~(1 << playerLayer);
                if (Physics.Raycast(ray, out hit, 1000, hitMask))
                    newFlashlightPosition = hit.point;
            }

            if (newFlashlightPosition.HasValue && _flashlightPosition.HasValue && target != null)
            {
                // At 60 frames per second the factor is about 0.083, so the aim closes roughly 8%
                // of the gap each frame.
                _flashlightPosition = Vector3.Lerp(_flashlightPosition.Value, newFlashlightPosition.Value, Time.deltaTime * 5f);
                target.position = _flashlightPosition.Value;
            }
                

            return result;
        }
        
        /// <summary>
        /// Restores the position saved in the Prefix, so other code sees the target where it really
        /// was.
        /// </summary>
        public static void Postfix(LookatTarget __instance)
        {
            if (!SettingsManager.GetSettings().FlashlightAtGaze.Enabled) 
                return;
            
            Transform target = Utils.GetPrivateField<Transform>(__instance, "target");

            if (_originalFlashlightPosition.HasValue && target != null)
                target.position = _originalFlashlightPosition.Value;
        }
    }
}
