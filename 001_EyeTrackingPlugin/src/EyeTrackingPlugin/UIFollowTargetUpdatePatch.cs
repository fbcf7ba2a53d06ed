/*
 * A Harmony patch that runs before UIFollowTarget.Update and swaps the follower's gameCamera for
 * the camera of the first-person extended view, when that component can be found, so that followed
 * UI is placed through that camera.
 */
using Harmony;
using UnityEngine;

namespace EyeTrackingPlugin {
    [HarmonyPatch(typeof(UIFollowTarget))]
    [HarmonyPatch("Update")]
    public class UIFollowTargetUpdatePatch {
        private static ExtendedViewFirstPerson _extendedView;

        private static ExtendedViewFirstPerson ExtendedView {
            get {
                // The lookup is retried on every call until it succeeds, and the result is then
                // reused. A null at any step of the chain leaves the field null.
                if (_extendedView == null) {
                    return _extendedView = StageScript.Instance?.PlayerMove?.cameraObject?.GetComponent<ExtendedViewFirstPerson>();
                }

                return _extendedView;
            }
        }

        public static bool Prefix(UIFollowTarget __instance) {
            if (ExtendedView != null) {
                __instance.gameCamera = ExtendedView.CameraWithExtendedView;
            }

            // Returning true lets the original Update run with the swapped camera.
            return true;
        }

        public static void Postfix(UIFollowTarget __instance) {
        }
    }
}
