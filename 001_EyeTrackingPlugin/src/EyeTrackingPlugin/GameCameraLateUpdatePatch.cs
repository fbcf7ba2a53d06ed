/*
 * Wraps the game camera's LateUpdate so that it runs with the extended-view yaw and pitch added to
 * its private angles, then takes them out again. The prefix stores the offsets in static fields.
 * After applying the extended view to the camera, the postfix subtracts those same stored values,
 * so both halves must run as a pair each frame.
 */
using Harmony;
using UnityEngine;

namespace EyeTrackingPlugin {
    [HarmonyPatch(typeof(GameCamera))]
    [HarmonyPatch("LateUpdate")]
    public class GameCameraLateUpdatePatch {
        public static float LastPitch;
        public static float LastYaw;

        public static bool Prefix(GameCamera __instance) {
            var extendedView = EyeTrackingPluginManager.ExtendedView;
            if (extendedView != null) {
                LastPitch = -extendedView.Pitch;
                LastYaw = extendedView.Yaw;

                var angleV = __instance.GetPrivateField<float>("angleV");
                var angleH = __instance.GetPrivateField<float>("angleH");

                //Prevent fall through floor
                if (extendedView.LimitVerticalRotation && angleV + LastPitch > 0f && LastPitch > 0f) {
                    // For example, angleV of -10 with an offset of 15 would give 5, so the offset
                    // shrinks to 10 and the angle lands on 0; when angleV is already above 0, the
                    // offset becomes 0.
                    LastPitch = Mathf.Max(0f, -angleV);
                }

                __instance.SetPrivateField("angleV", angleV + LastPitch);
                __instance.SetPrivateField("angleH", angleH + LastYaw);
            }

            return true;
        }

        public static void Postfix(GameCamera __instance) {
            var extendedView = EyeTrackingPluginManager.ExtendedView;
            if (extendedView != null) {
                extendedView.UpdateCameraWithExtendedView(__instance.Camera);
            }

            if (extendedView != null) {
                //Restore original angles so we don't break blockers or other calculations.
                var angleV = __instance.GetPrivateField<float>("angleV");
                __instance.SetPrivateField("angleV", angleV - LastPitch);
                var angleH = __instance.GetPrivateField<float>("angleH");
                __instance.SetPrivateField("angleH", angleH - LastYaw);
            }
        }
    }
}
