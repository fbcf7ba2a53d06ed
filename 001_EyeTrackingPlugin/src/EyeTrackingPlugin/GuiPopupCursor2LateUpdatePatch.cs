/*
 * Replaces the popup cursor's LateUpdate while interact-at-gaze is enabled and gaze data is valid
 * and not stale. The prefix skips the original, and the postfix sets the GUI's target mode from
 * whether the cursor is free. It then hides the marker, name and decision icon when there is
 * nothing to show. Otherwise it picks a sprite, projects the target's handle to the screen and
 * either fades the marker in after a target change or moves it with the same target. The
 * _prevTarget field, stored at the end, links each frame to the next.
 */
using Harmony;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin {
    [HarmonyPatch(typeof(GuiPopupCursor2))]
    [HarmonyPatch("LateUpdate")]
    public class GuiPopupCursor2LateUpdatePatch {
        private static bool IsEnabled {
            get {
                var settings = SettingsManager.GetSettings();
                return settings.InteractAtGaze.Enabled &&
                       TobiiAPI.GetGazePoint().IsValid &&
                       !TobiiAPI.GetGazePoint().IsStale();
            }
        }

        public static bool Prefix(GuiPopupCursor2 __instance) {
            return !IsEnabled;
        }

        public static void Postfix(GuiPopupCursor2 __instance) {
            if (!IsEnabled) return;

            var gameGui = GameGUI.Instance;
            // A locked cursor uses screen-center mode, which the GUI update patch resolves by
            // gaze; a free cursor uses mouse raycasts.
            gameGui.TargetMode = !gameGui.FreeCursor
                ? GameGUI.TargetModes.SCREEN_CENTER
                : GameGUI.TargetModes.MOUSE;

            var target = __instance.GetPrivateProperty<Interactable>("Target");

            // Everything is hidden when there is no target, or when normal game state is
            // unavailable and there is no controller or it does not ask for the popup.
            if (target == null || !NormalGameState.Instance.Available &&
                (__instance.GetPrivateProperty<IPopupCursorControl>("Controller") == null ||
                 !__instance.GetPrivateProperty<IPopupCursorControl>("Controller").ShowPopup)) {
                __instance.GuiMarkerSprite.enabled = false;
                __instance.GuiName.gameObject.SetActive(false);
                __instance.DecisionIcon.SetActive(false);
                return;
            }

            __instance.GuiMarkerSprite.enabled = true;
            __instance.GuiName.gameObject.SetActive(true);

            // Off screen, the offscreen sprite is used. On screen, a controller's overriding
            // sprite wins; otherwise the target's own sprite is used when interaction is allowed,
            // the no-interaction sprite when only movement is allowed, and null when both are
            // blocked. IsOnScreen is read before it is updated below, so this uses the previous
            // frame's value.
            var targetSprite = __instance.IsOnScreen
                ? (__instance.GetPrivateProperty<IPopupCursorControl>("Controller") == null ||
                   !__instance.GetPrivateProperty<IPopupCursorControl>("Controller").OverridingSprite
                    ? (!PlayerController.Instance.NoInteraction
                        ? __instance.InvokePrivateMethod<Sprite>("SpriteForTarget", target)
                        : (!PlayerController.Instance.NoMovement ? __instance.NoInteractionSprite : null))
                    : __instance.GetPrivateProperty<IPopupCursorControl>("Controller").OverridingSprite)
                : __instance.OffscreenSprite;

            Vector2 screenPos = GameCamera.Instance.Camera.WorldToScreenPoint(target.HandlePosition)
                .RealScreenPosition();
            var unClampedScreenY = screenPos.y;
            // Only y is clamped, to the range 0 through Screen.height - 20; for example, on a
            // 1080-pixel screen a y of 1200 becomes 1060.
            screenPos.y = Mathf.Clamp(screenPos.y, 0f, Screen.height - 20f);

            // The target counts as on screen only when clamping left y unchanged, so a handle
            // above or below the range is flagged off screen.
            __instance.SetPrivateProperty("IsOnScreen", (System.Math.Abs(unClampedScreenY - screenPos.y) < float.Epsilon));
            __instance.SetPrivateField("_markerTarget", screenPos);

            if (__instance.GetPrivateField<bool>("_markerTransitioning")) {
                // The target is non-null here, so the goal alpha is 1. Alpha eases toward it over
                // about 0.25 s; once within 0.1, the marker jumps to the floored position, snaps
                // to full alpha, ends the transition and pulses.
                var alpha = !target ? 0f : 1f;
                var _alphaVel = __instance.GetPrivateField<float>("_alphaVel");
                var guiMarkerSprite = __instance.GuiMarkerSprite;
                guiMarkerSprite.alpha =
                    Mathf.SmoothDamp(guiMarkerSprite.alpha, alpha, ref _alphaVel, 0.25f);

                __instance.SetPrivateField("_alphaVel", _alphaVel);
                if ((alpha > 0f) && (alpha - guiMarkerSprite.alpha < 0.1f)) {
                    __instance.GuiMarker.transform.localPosition = __instance.GetPrivateField<Vector2>("_markerTarget").Floor();
                    guiMarkerSprite.alpha = alpha;
                    __instance.SetPrivateField("_markerTransitioning", false);
                    if ((bool) target) {
                        __instance.InvokePrivateMethod("PulseMarker");
                        if (!PlayerController.Instance.NoInteraction) {
                            __instance.GuiName.Show();
                        }
                    }
                }
            } else if (target == __instance.GetPrivateField<Interactable>("_prevTarget")) {
                __instance.GuiMarker.transform.localPosition = __instance.GetPrivateField<Vector2>("_markerTarget").Floor();
            } else {
                // A new target starts a fade-in, handled from the next frame, and the name stays
                // hidden until it completes.
                __instance.SetPrivateField("_markerTransitioning", true);
                __instance.GuiName.Hide();
            }

            // Size and pulse change only when the sprite changes. The interaction, no-interaction
            // and distance sprites keep their pixel size, and any other sprite is forced to 36 by
            // 36. The pulse is skipped for the distance sprite and during a transition, which
            // pulses on completion.
            if (__instance.GuiMarkerSprite.sprite2D != targetSprite) {
                __instance.GuiMarkerSprite.sprite2D = targetSprite;
                if (__instance.GuiMarkerSprite.sprite2D == __instance.InteractionSprite ||
                    __instance.GuiMarkerSprite.sprite2D == __instance.NoInteractionSprite ||
                    __instance.GuiMarkerSprite.sprite2D == __instance.DistanceSprite) {
                    __instance.GuiMarkerSprite.MakePixelPerfect();
                } else {
                    __instance.GuiMarkerSprite.height = __instance.GuiMarkerSprite.width = 36;
                }
                if (__instance.GuiMarkerSprite.sprite2D != __instance.DistanceSprite &&
                    !__instance.GetPrivateField<bool>("_markerTransitioning") && (bool) target) {
                    __instance.InvokePrivateMethod("PulseMarker");
                }
                if ((bool) target) {
                    var screenRect = GameGUI.ObjectToScreenRect(target);
                    __instance.GuiRect.transform.localPosition = screenRect.center;
                    __instance.GuiRect.transform.localScale = new Vector2(screenRect.width, screenRect.height);
                }
                if (PlayerController.Instance.NoInteraction) {
                    __instance.GuiName.Hide();
                }
            }

            __instance.DecisionIcon.SetActive(target.ActionIsDecision && target.InInteractionRange);
            
            // This is kept for the next frame's same-target comparison.
            __instance.SetPrivateField("_prevTarget", target);
        }
    }
}
