/*
 * A Harmony prefix on Player.Fire aims shots at the player's gaze. When the fire-at-gaze setting
 * is on and a valid, non-stale gaze point exists, it replaces the fire direction with a ray from
 * the extended-view camera through that screen point.
 */
using Harmony;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(Player))]
    [HarmonyPatch("Fire")]
    public class PlayerFirePatch
    {
        public static bool Prefix(Player __instance, ref Vector3 direction)
        {
            // The null-conditional chain skips the patch when there is no game manager, player
            // camera, component or camera.
            if (SettingsManager.GetSettings().FireAtGaze.Enabled && TobiiAPI.GetGazePoint().IsValid &&
                !Utils.IsStale(TobiiAPI.GetGazePoint()) &&
                GameManager.Instance?.playerCamera?.GetComponent<ExtendedViewFirstPerson>()?
                    .CameraWithExtendedView != null)
            {
                var screenPoint = TobiiAPI.GetGazePoint().Screen;

                var ray = GameManager.Instance.playerCamera.GetComponent<ExtendedViewFirstPerson>()
                    .CameraWithExtendedView.ScreenPointToRay(screenPoint);

                direction = ray.direction;
            }

            // Returning true lets the original Fire run with the direction, changed or not.
            return true;
        }
    }
}
