/*
 * Takes over the balance radial menu's Update so that an expanded menu is steered by gaze. That
 * happens while radial menus are enabled, the game menu panel is not showing and gaze is recent.
 * The prefix then skips the original update. The postfix turns the gaze offset from the menu's
 * origin into a selection direction, handles button releases and highlights the hovered action. If
 * the menu is expanded but gaze is lost, the prefix clears the selection and frees the cursor. The
 * postfix locks the cursor again after handling input. Menu state lives in the menu's private
 * fields, read and written by name.
 */
using System.Linq;
using Harmony;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin {
    [HarmonyPatch(typeof(GuiRadialBalanceClickMenu))]
    [HarmonyPatch("Update")]
    public class GuiRadialBalanceClickMenuUpdatePatch {
        private static UIPanel _gameMenu;
        /// <summary>
        /// The panel is found by walking two parents up from the journal handler and is cached;
        /// while it is not found, the walk repeats on every access.
        /// </summary>
        private static UIPanel GameMenu {
            get {
                if (_gameMenu != null) {
                    return _gameMenu;
                }

                // This might be iffy if the game version is updated and the structure changes
                return _gameMenu = JournalHandler.Instance
                    ?.transform.parent
                    ?.parent
                    ?.GetComponent<UIPanel>();
            }
        }

        private static bool IsEnabled {
            get {
                var settings = SettingsManager.GetSettings();
                return settings.RadialMenus.Enabled &&
                       (GameMenu == null || !GameMenu.enabled) &&
                       TobiiAPI.GetGazePoint().IsRecent();
            }
        }

        public static bool Prefix(GuiRadialBalanceClickMenu __instance) {
            // The wedge is invisible under gaze control and half transparent otherwise; this is
            // set every frame whether or not the menu is expanded.
            __instance.GuiWedge.alpha = IsEnabled ? 0f : 0.5f;

            var isMenuExpanded = !__instance.GetPrivateField<bool>("_collapsed");

            if (SettingsManager.GetSettings().RadialMenus.Enabled && 
                (GameMenu == null || !GameMenu.enabled) && 
                isMenuExpanded && __instance.Expanded) {

                // When gaze is lost and no controller is in use, the selection is reset and the
                // cursor freed so the mouse can steer; this happens only while the cursor is not
                // already free.
                if (!TobiiAPI.GetGazePoint().IsRecent() && !InputManager.Instance.IsController && !GameGUI.Instance.FreeCursor) {
                    __instance.GuiWedge.enabled = false;
                    __instance.SetPrivateField("_selectionVector", Vector3.zero);
                    GameGUI.Instance.FreeCursor = true;
                }
            }

            // The original Update runs unless gaze control is on and the menu is expanded.
            return !(IsEnabled && isMenuExpanded);
        }

        public static void Postfix(GuiRadialBalanceClickMenu __instance) {
            var gazePoint = TobiiAPI.GetGazePoint();

            var isMenuExpanded = !__instance.GetPrivateField<bool>("_collapsed");
            if (!(IsEnabled && isMenuExpanded)) {
                return;
            }

            var selectOrigin = __instance.GuiRect.transform.localPosition;

            // The gaze offset from the menu origin is divided by screen height; for example, 108
            // px right on a 1080-pixel screen gives (0.1, 0). Offsets longer than 0.15 (162 px at
            // 1080) become zero, which UpdateSelection treats as no new direction.
            var controlVector = new Vector2(gazePoint.Screen.x - selectOrigin.x, gazePoint.Screen.y - selectOrigin.y) /
                                Screen.height;

            if (controlVector.magnitude > 0.15f) {
                controlVector = new Vector2();
            }

            Tobii.GameInspector.GameInspector.DebugWatch("2controlVector", controlVector);
            Tobii.GameInspector.GameInspector.DebugWatch("2originPosition", selectOrigin);

            // Input and selection are skipped while a menu is open or busy, another controller
            // owns the game state, right mouse is down, or a click happened within the last 0.3 s.
            if (MenuGUI.Instance.MenuIsActive
                || MenuGUI.Instance.IsBusy
                || GameMenuHandler.Instance.IsActive
                || (!NormalGameState.Instance.Available && NormalGameState.Instance.Controller != __instance)
                 || (PlayerController.Instance.RightClickDown || GameGUI.Instance.TimeSinceLastClick < .3f)) {

                return;
            }

            UpdateClickInput(__instance);
            // Only the direction is passed on: normalizing gives a length of 1, or 0 when gaze
            // gave no direction.
            UpdateSelection(__instance, controlVector.normalized);

            // This is reached only after gaze has driven the menu this frame, and it undoes the
            // prefix's cursor release.
            GameGUI.Instance.FreeCursor = false;
        }

        private static void UpdateSelection(GuiRadialBalanceClickMenu __instance, Vector2 mainAxes) {
            if (!__instance.GetPrivateField<bool>("_visible")) {
                return;
            }

            var selectionVector = __instance.GetPrivateField<Vector3>("_selectionVector");

            // With no gaze direction, the stored _selectionVector is used instead; the prefix
            // zeroes that field when gaze is lost.
            if (mainAxes.sqrMagnitude > 0d) {
                selectionVector = mainAxes;
            }

            var selectionVectorClamped = Vector3.ClampMagnitude(selectionVector, 1f);

            // Rotation updates only for a nonzero vector, so a zero selection keeps the previous
            // _selectionRot.
            if (selectionVectorClamped.sqrMagnitude > 0.0) {
                __instance.SetPrivateField("_selectionRot",
                    __instance.InvokePrivateMethod<float>("RotForVector", selectionVectorClamped));
            }

            __instance.GuiWedge.transform.localRotation =
                Quaternion.Euler(0.0f, 0.0f, __instance.GetPrivateField<float>("_selectionRot"));
            var magnitude = selectionVectorClamped.magnitude;
            __instance.SetPrivateField("_selectionMagnitude", magnitude);

            // Below the threshold the wedge hides. Otherwise it is stretched along x to 1.5 times
            // the magnitude, which is 1.5 for a normalized gaze direction, and its alpha stays 0.
            if (magnitude < __instance.GetPrivateField<float>("_selectionMagnitudeThreshold")) {
                __instance.GuiWedge.enabled = false;
            }
            else {
                __instance.GuiWedge.alpha = 0f;
                __instance.GuiWedge.enabled = true;
                SetScaleX(__instance.GuiWedge.transform, __instance.GetPrivateField<float>("_selectionMagnitude") * 1.5f);
            }

            var index = __instance.InvokePrivateMethod<Interaction.ActionPosition>("CurrentInteractionPosition");
            // A negative position means no action lies under the selection.
            GuiRadialAction adjacentAction = (int) index < 0 ? null : __instance.GuiActions[(int) index];

            // Hover changes only when the action under the selection differs from the previous
            // one. The old action is switched off; the new one is switched on and remembered only
            // while the menu is expanded.
            if (adjacentAction == __instance.GetPrivateField<GuiRadialAction>("_prevAction")) {
                return;
            }

            if (__instance.GetPrivateField<GuiRadialAction>("_prevAction") != null) {
                __instance.GetPrivateField<GuiRadialAction>("_prevAction").GetComponent<GuiOnHover>().Off();
            }

            if (!__instance.Expanded) {
                return;
            }

            if (adjacentAction != null) {
                adjacentAction.GetComponent<GuiOnHover>().On();
            }

            __instance.SetPrivateField("_prevAction", adjacentAction);
        }

        private static void SetScaleX(Transform transform, float x) {
            var scale = transform.localScale;
            transform.localScale = new Vector3(x, scale.y, scale.z);
        }

        /// <summary>
        /// Handles Action, Confirm and Back releases, and does nothing while the menu is busy.
        /// </summary>
        private static void UpdateClickInput(GuiRadialBalanceClickMenu __instance) {
            var target = GameGUI.Instance.GetPrivateField<Interactable>("Target");
            if (__instance.GetPrivateField<bool>("_isBusy")) {
                return;
            }

            // On a collapsed menu with an enabled target, a single non-null interaction runs
            // directly. Zero interactions end here, and two or more continue without running
            // anything.
            if (cInput.GetButtonUp("Action") && target &&
                __instance.GetPrivateField<bool>("_collapsed")) {

                if (target.Disabled) {
                    return;
                }

                switch (target.Interactions.Count(i => i != null)) {
                    case 0:
                        return;

                    case 1:
                        target.Interactions.First(i => i != null).Do();
                        break;
                }
            }

            // Action while expanded records the interaction under the selection as the choice for
            // the next Confirm or Back.
            if (cInput.GetButtonUp("Action") && __instance.Expanded) {
                __instance.SetPrivateField("_chosenInteraction",
                    __instance.InvokePrivateMethod<Interaction>("CurrentInteraction"));
            }

            // Processing continues only on a Confirm or Back release while the menu is expanded.
            if (!cInput.GetButtonUp("Confirm") && !cInput.GetButtonUp("Back") || !__instance.Expanded) {
                return;
            }

            GameGUI.Instance.RegisterClick();
            
            var index = __instance.GetPrivateField<System.Collections.Generic.List<Interaction>>("_interactions")
                .IndexOf(__instance.GetPrivateField<Interaction>("_chosenInteraction"));
            // A choice that is not in the menu's interaction list, including none, collapses the
            // menu.
            if (index < 0) {
                ((MonoBehaviour) __instance).StartCoroutine(__instance.Collapse(true));
                return;
            }

            var actionSprite = __instance.GuiActionSprites[index];
            if (!actionSprite.enabled) {
                // Bloom rises by a quarter of the gap between 5 and the stored previous intensity;
                // for example, a previous intensity of 1 adds 1.
                __instance.GetPrivateField<Bloom>("_cameraBloom").bloomIntensity += (float) ((5.0 - __instance.GetPrivateField<float>("_previousIntensity")) / 4.0);
                actionSprite.enabled = true;
                __instance.InvokePrivateMethod("PlayAllTweens", actionSprite.gameObject, true, false);
                __instance.InvokePrivateMethod("PlayAllTweens", __instance.GuiActions[index].gameObject, false, true);
                if (__instance.ActionAudioEvents.Count > 0) {
                    // The event at the action's index is used, or event 0 when the list is shorter
                    // than index + 1; for example, with two events, index 3 plays event 0.
                    Fabric.EventManager.Instance.PostEvent(__instance.ActionAudioEvents.Count < index + 1
                        ? __instance.ActionAudioEvents[0]
                        : __instance.ActionAudioEvents[index], Fabric.EventAction.PlaySound);
                }
            }

            // Once every action sprite is enabled, the menu collapses; otherwise the choice is
            // cleared until the next Action release.
            if (__instance.GuiActionSprites.All(s => s.enabled)) {
                ((MonoBehaviour) __instance).StartCoroutine(__instance.Collapse(false));
            } else {
                __instance.SetPrivateField<Interaction>("_chosenInteraction", null);
            }
        }
    }
}
