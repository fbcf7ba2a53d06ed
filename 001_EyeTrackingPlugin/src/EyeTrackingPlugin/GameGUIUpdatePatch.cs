/*
 * Replaces the game GUI's per-frame update with a gaze-driven one while interact-at-gaze is
 * enabled and the Tobii gaze point is valid and not stale. The prefix skips the original Update.
 * The postfix writes the gaze position as the screen target, eases the time scale, runs the dev
 * controls and then picks the interactable under the gaze. CheckHit raycasts from the mouse in
 * mouse mode. In screen-center mode it takes the nearest visible interactable within about 20 mm
 * of the gaze on the physical display, falling back to a raycast along the gaze. A static
 * timestamp throttles target changes.
 */
using System.Collections.Generic;
using Harmony;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin {
    [HarmonyPatch(typeof(GameGUI))]
    [HarmonyPatch("Update")]
    public class GameGUIUpdatePatch {
        /// <summary>
        /// This is how long, in seconds, a chosen target is kept before a new hit may replace it;
        /// it is compared against unscaled time, so a time scale of 0 does not freeze it.
        /// </summary>
        private const float StickTime = 0.2f;
        private static float _timeChangedTarget;

        private static bool IsEnabled {
            get {
                var settings = SettingsManager.GetSettings();
                return settings.InteractAtGaze.Enabled &&
                       TobiiAPI.GetGazePoint().IsValid &&
                       !TobiiAPI.GetGazePoint().IsStale();
            }
        }

        public static bool Prefix(GameGUI __instance) {
            // Returning false while enabled makes Harmony skip the original Update; the postfix
            // still runs.
            return !IsEnabled;
        }

        public static void Postfix(GameGUI __instance) {
            if (!IsEnabled || MenuGUI.Instance.MenuIsActive) {
                return;
            }

            var screen = TobiiAPI.GetGazePoint().Screen;

            __instance.SetPrivateProperty("ScreenTarget", screen);
            __instance.SetPrivateProperty("CursorPosUpdated", false);

            if (__instance.PauseOnActionSeleciton) {
                var _timeScaleVel = __instance.GetPrivateField<float>("_timeScaleVel");
                var _targetTimeScale = __instance.GetPrivateField<float>("_targetTimeScale");
                // SmoothDamp eases toward the target scale over about 0.1 s using real delta time,
                // so the easing still advances while time is scaled to zero. The velocity is
                // written back so the damping carries over between frames.
                Time.timeScale = Mathf.SmoothDamp(Time.timeScale, _targetTimeScale, ref _timeScaleVel, 0.1f,
                    Mathf.Infinity, __instance.DeltaTimeReal);
                __instance.SetPrivateField("_timeScaleVel", _timeScaleVel);
                // Values near either end are snapped so the scale reaches exactly 0 or 1 instead
                // of only approaching it.
                if (Time.timeScale < 0.001f) {
                    Time.timeScale = .0f;
                } else if (Time.timeScale > 0.999f) {
                    Time.timeScale = 1f;
                }

                var fixedDeltaTime = __instance.GetPrivateField<float>("_fixedDeltaTime");
                // The physics step scales with time; for example, a base of 0.02 s at scale 0.5
                // gives 0.01 s.
                Time.fixedDeltaTime = Time.timeScale * fixedDeltaTime;
            }

            __instance.InvokePrivateMethod("UpdateDevControls");

            if (!NormalGameState.Instance.HasControl) {
                return;
            }

            var hit = CheckHit(__instance);
            var target = __instance.GetPrivateField<Interactable>("Target");

            // The target is replaced, possibly with null, when there is none or when more than
            // StickTime has passed since the last replacement. For example, a new hit 0.1 s after
            // a change leaves the old target in place.
            if (target == null || Time.unscaledTime - _timeChangedTarget > StickTime) {
                _timeChangedTarget = Time.unscaledTime;
                __instance.SetPrivateField("Target", hit);
            }

            // Focus is called only when the hit differs from the target read before the
            // replacement.
            if (hit == null || hit == target) {
                return;
            }

            hit.Focus();
        }

        public static Interactable CheckHit(GameGUI __instance) {
            var gazePoint = TobiiAPI.GetGazePoint().Screen;

            var millimetersRadiusBeforeSnap = 20.0f;
            var displayInfo = TobiiAPI.GetDisplayInfo();
            // This converts 20 mm into pixels per axis from the display's physical size; for
            // example, a 1920-pixel-wide screen that is 480 mm wide gives 80 px.
            var paddingWidth = millimetersRadiusBeforeSnap * Screen.width / displayInfo.DisplayWidthMm;
            var paddingHeight = millimetersRadiusBeforeSnap * Screen.height / displayInfo.DisplayHeightMm;

            var padding = new Vector2(paddingWidth, paddingHeight);

            Interactable ret = null;
            switch (__instance.TargetMode) {
                case GameGUI.TargetModes.MOUSE:
                    ret = CheckRaycast(Input.mousePosition, __instance);
                    break;

                case GameGUI.TargetModes.SCREEN_CENTER:
                    var playerWorldObjectDistance =
                        __instance.InvokePrivateMethod<float>("GroundDistanceToCam",
                            PlayerController.Instance.transform.position);

                    var _checkHitInteractables = __instance.GetPrivateField<List<Interactable>>("_checkHitInteractables");

                    _checkHitInteractables.Clear();
                    for (var i = 0; i < GameGUI.SceneInteractables.Count; i++) {
                        var interactable = GameGUI.SceneInteractables[i];
                        if (interactable != null) interactable.UpdateVisibility();
                        // Candidates must be visible and in range, lie farther from the camera on
                        // the ground than the player, and fall within the padding. The squared
                        // pixel distance is compared with the padding's squared length, so the
                        // radius is the padding's diagonal: (80, 80) gives about 113 px.
                        if (interactable != null && interactable.VisibleAndInRange &&
                            __instance.InvokePrivateMethod<float>("GroundDistanceToCam",
                                interactable.transform.position) >
                            playerWorldObjectDistance &&
                            DistanceFromScreenTarget(interactable) < padding.sqrMagnitude) {
                            _checkHitInteractables.Add(interactable);
                        }
                    }

                    // The first candidate seeds the result, and any later one with a smaller
                    // squared distance to the gaze replaces it.
                    for (var i = 0; i < _checkHitInteractables.Count; i++) {
                        var interactable = _checkHitInteractables[i];
                        if (ret == null) {
                            ret = interactable;
                        } else if (interactable != null &&
                                   DistanceFromScreenTarget(interactable) < DistanceFromScreenTarget(ret)) {
                            ret = interactable;
                        }
                    }

                    if (ret == null) {
                        // When no candidate is near the gaze, a physics raycast is made through
                        // the gaze point.
                        ret = CheckRaycast(gazePoint, __instance);
                    }

                    break;
            }

            // Whichever branch produced it, a disabled or out-of-range result becomes null, and
            // any other target mode leaves it null.
            if (ret != null) {
                if (ret.enabled) {
                    ret.UpdateVisibility();
                    if (!ret.VisibleAndInRange) {
                        ret = null;
                    }
                } else {
                    ret = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the squared screen distance from the handle, as projected by the extended-view
        /// camera, to the gaze. A point behind the camera (negative z) returns float.MaxValue, so
        /// it never passes the padding test or wins the nearest search.
        /// </summary>
        public static float DistanceFromScreenTarget(Interactable obj) {
            var pos = GameCamera.Instance.GetComponent<ExtendedViewThirdPerson>().CameraWithExtendedView
                .WorldToScreenPoint(obj.HandlePosition);

            if (pos.z < 0) {
                return float.MaxValue;
            }

            var screenTarget = TobiiAPI.GetGazePoint().Screen;
            return ((Vector2) pos - screenTarget).sqrMagnitude;
        }

        private static Interactable CheckRaycast(Vector2 pos, GameGUI __instance) {
            // The extended-view camera is preferred so that rays match the turned view; the main
            // camera is used when none is found.
            var camera =
                GameCamera.Instance
                    ?.GetComponent<ExtendedViewThirdPerson>()
                    ?.CameraWithExtendedView;
            if (camera == null) {
                camera = Camera.main;
            }

            var ray = camera.ScreenPointToRay(pos);
            Debug.DrawRay(ray.origin, ray.direction);

            RaycastHit rayhit;
            // Rays reach 1000 units on the interaction layers only. The hit collider's object is
            // recorded in the debug field, and a miss clears it.
            if (Physics.Raycast(ray, out rayhit, 1000f, GameGUI.InteractionLayerMask)) {
                __instance.SetPrivateField("_debugCurrentCollider", rayhit.collider?.gameObject);
                var interactable = rayhit.collider?.GetComponent<Interactable>();
                // A hit without an Interactable component yields null.
                if ((bool) interactable) {
                    return interactable;
                }
            } else {
                __instance.SetPrivateField<GameObject>("_debugCurrentCollider", null);
            }

            return null;
        }
    }
}
