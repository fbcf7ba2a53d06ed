/*
 * Harmony prefix and postfix around GuiRadialClickMenu.Update steer the radial interaction menu
 * with the gaze point. The prefix hides the wedge while gaze mode is on. It skips the game's own
 * Update while the menu is expanded in gaze mode, and hands control back to the free cursor when
 * gaze data goes stale. The postfix measures the gaze offset from the menu centre as a fraction of
 * screen height, then runs click handling and the wedge selection. Both work on private fields
 * through reflection helpers and share the cached menu panel and GameGUI.FreeCursor.
 */
using Harmony;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using Tobii.GameInspector;
using Tobii.Gaming;
using UnityEngine;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(GuiRadialClickMenu))]
    [HarmonyPatch("Update")]
    public class GuiRadialClickMenuUpdatePatch
    {
        /// <summary>
        /// Found lazily from the journal's grandparent; a failed lookup stays null and is retried
        /// on the next access.
        /// </summary>
        static UIPanel _gameMenu;
        static UIPanel GameMenu => _gameMenu != null ? _gameMenu :
            (_gameMenu = JournalHandler.Instance?.transform.parent?.parent?.GetComponent<UIPanel>());

        /// <summary>
        /// Gaze mode requires the setting on, no open game menu panel and a recent gaze sample.
        /// </summary>
        static bool IsEnabled => SettingsManager.GetSettings().RadialMenus.Enabled && 
            !(GameMenu != null && GameMenu.enabled) &&
            TobiiAPI.GetGazePoint().IsRecent();

        public static bool Prefix(GuiRadialClickMenu __instance)
        {
            // In gaze mode the wedge is invisible (alpha 0); otherwise it is half transparent.
            __instance.GuiWedge.alpha = IsEnabled ? 0 : 0.5f;

            // false if collapsed
            var expanded =
                !__instance.GetPrivateField<bool>("_collapsed");

            // Same test as IsEnabled but without gaze recency, so this branch catches an expanded
            // menu whose gaze data has gone stale.
            if (SettingsManager.GetSettings().RadialMenus.Enabled &&
                !(GameMenu != null && GameMenu.enabled) &&
                expanded && __instance.Expanded)
            {
                if (!TobiiAPI.GetGazePoint().IsRecent() &&
                    !InputManager.Instance.IsController &&
                    !GameGUI.Instance.FreeCursor)
                {
                    // With mouse input and no free cursor yet, the wedge is hidden and the
                    // selection cleared before the cursor takes over.
                    __instance.GuiWedge.enabled = false;
                    __instance.SetPrivateField("_selectionVector", Vector3.zero);
                    GameGUI.Instance.FreeCursor = true;
                }
            }

            // Returning false skips the game's Update, so the original runs whenever gaze mode is
            // off or the menu is collapsed.
            return !(IsEnabled && expanded);
        }

        public static void Postfix(GuiRadialClickMenu __instance)
        {
            var gazePoint = TobiiAPI.GetGazePoint();

            // false if collapsed
            var expanded = 
                !__instance.GetPrivateField<bool>("_collapsed");

            if (!(IsEnabled && expanded)) return;

            var position = __instance.GuiRect.transform.localPosition;
            // Example: gaze (700,400), centre (640,360), height 1080 gives (60,40)/1080 ≈
            // (0.056,0.037), magnitude ≈ 0.067, under the 0.15 limit.
            var controlVector = new Vector2(gazePoint.Screen.x - position.x,
                gazePoint.Screen.y - position.y) / Screen.height;

            // Prevent slippage
            if (controlVector.magnitude > 0.15f)
            {
                // An offset of 200 px on a 1080 screen (≈ 0.185) becomes zero, and UpdateSelection
                // then keeps the stored selection vector.
                controlVector = new Vector2();
            }

            GameInspector.DebugWatch("2controlVector", controlVector);
            GameInspector.DebugWatch("2originPosition", position);

            if (MenuGUI.Instance.MenuIsActive || MenuGUI.Instance.IsBusy)
                return;

            // Skipped when another controller owns the game state, right click is held, or the
            // last click was under 0.3 s ago.
            if (!NormalGameState.Instance.Available && NormalGameState.Instance.Controller != __instance ||
                PlayerController.Instance.RightClickDown ||
                GameGUI.Instance.TimeSinceLastClick < .3f)
            {
                return;
            }

            UpdateClickInput(__instance);

            // Normalising gives any accepted gaze offset length 1, so only its direction matters;
            // a zero offset stays zero.
            UpdateSelection(controlVector.normalized);

            // Cleared after handling; the prefix sets it again once gaze is lost.
            GameGUI.Instance.FreeCursor = false;
        }

        private static void UpdateSelection(Vector2 mainAxes)
        {
            // Works on the player controller's menu, read through reflection, rather than on
            // __instance.
            var guiRadial = PlayerController.Instance.GetPrivateField<GuiRadialClickMenu>("_guiRadial");
            if (!guiRadial.GetPrivateField<bool>("_visible")) return;

            var selectionVector = guiRadial.GetPrivateField<Vector3>("_selectionVector");
            if (mainAxes.sqrMagnitude > 0)
                selectionVector = mainAxes;

            var selectionVectorClamped = Vector3.ClampMagnitude(selectionVector, 1);

            if (selectionVectorClamped.sqrMagnitude > 0)
            {
                // Rotation changes only for a nonzero vector, otherwise the previous _selectionRot
                // is reused.
                var selectionRot = guiRadial.InvokePrivateMethod<float>("RotForVector", selectionVectorClamped);
                guiRadial.SetPrivateField("_selectionRot", selectionRot);
            }

            guiRadial.GuiWedge.transform.localRotation = Quaternion.Euler(0, 0, guiRadial.GetPrivateField<float>("_selectionRot"));

            var selectionMagnitude = selectionVectorClamped.magnitude;
            guiRadial.SetPrivateField("_selectionMagnitude", selectionMagnitude);

            if (selectionMagnitude < guiRadial.GetPrivateField<float>("_selectionMagnitudeThreshold"))
                guiRadial.GuiWedge.enabled = false;
            else
            {
                // Shown but fully transparent, and stretched to 1.5 times the magnitude, e.g. 1
                // gives x scale 1.5.
                guiRadial.GuiWedge.alpha = 0;
                guiRadial.GuiWedge.enabled = true;
                SetScaleX(guiRadial.GuiWedge.transform, guiRadial.GetPrivateField<float>("_selectionMagnitude") * 1.5f);
            }

            var position = guiRadial.InvokePrivateMethod<Interaction.ActionPosition>("CurrentInteractionPosition");

            // A negative position means no wedge is selected.
            var newAction = (int)position >= 0 ? guiRadial.GuiActions[(int)position] : null;

            if (newAction == guiRadial.GetPrivateField<GuiRadialAction>("_prevAction"))
                return;

            if (guiRadial.GetPrivateField<GuiRadialAction>("_prevAction") != null)
                guiRadial.GetPrivateField<GuiRadialAction>("_prevAction").GetComponent<GuiOnHover>().Off();

            // While collapsed, the old hover is switched off but _prevAction is left unchanged.
            if (!guiRadial.Expanded)
                return;

            if (newAction != null)
                newAction.GetComponent<GuiOnHover>().On();

            // Stored for the equality check on the next frame.
            guiRadial.SetPrivateField("_prevAction", newAction);
        }

        private static void SetScaleX(Transform transform, float x)
        {
            var scale = transform.localScale;
            transform.localScale = new Vector3(x, scale.y, scale.z);
        }

        /// <summary>
        /// Handles button releases. Releasing Action over a target while collapsed runs its only
        /// interaction or opens the menu. Releasing Action while expanded records the chosen
        /// interaction. Releasing Confirm or Back while expanded collapses the menu.
        /// </summary>
        private static void UpdateClickInput(GuiRadialClickMenu __instance)
        {
            var guiRadial = PlayerController.Instance.GetPrivateField<GuiRadialClickMenu>("_guiRadial");
            var target = GameGUI.Instance.GetPrivateField<Interactable>("Target");

            if (guiRadial.GetPrivateField<bool>("_isBusy"))
                return;

            if (cInput.GetButtonUp("Action") && target != null &&
                guiRadial.GetPrivateField<bool>("_collapsed"))
            {
                if (target.Disabled)
                    return;

                switch (target.Interactions.Count(i => i != null))
                {
                    // Interactions are counted without nulls, and the single non-null one is used
                    // when there is only one.
                    case 0:
                        return;
                    case 1:
                        target.Interactions.First(i => i != null).Do();
                        break;
                    default:
                        // Expanding also requires the popup cursor to be on screen.
                        if (guiRadial.GetPrivateField<bool>("_collapsed") && GuiPopupCursor2.Instance.IsOnScreen)
                        {
                            NormalGameState.Instance.SetController(guiRadial);
                            __instance.StartCoroutine(
                                guiRadial.InvokePrivateMethod<IEnumerator>("Expand"));

                            // Centres the menu on the screen projection of the target's handle
                            // through the extended-view camera, the origin the postfix measures
                            // gaze from.
                            guiRadial.GuiRect.transform.localPosition = GameCamera.Instance.
                                GetComponent<ExtendedViewThirdPerson>().
                                CameraWithExtendedView.WorldToScreenPoint(target.HandlePosition);
                        }
                        break;
                }
            }

            if (cInput.GetButtonUp("Action") && guiRadial.Expanded)
            {
                guiRadial.SetPrivateField("_chosenInteraction", guiRadial.InvokePrivateMethod<Interaction>("CurrentInteraction"));
            }

            if (!(cInput.GetButtonUp("Confirm") || cInput.GetButtonUp("Back")) ||
                !guiRadial.Expanded) return;

            // Registering the click makes the postfix's 0.3 s TimeSinceLastClick gate hold off
            // further input.
            GameGUI.Instance.RegisterClick();

            __instance.StartCoroutine(guiRadial.Collapse());
        }
    }
}
