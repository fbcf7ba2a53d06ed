/*
 * Replaces the game's quick-crafter menu update with a gaze-aware version whenever radial menus
 * are enabled in the plugin settings. Prefix and Postfix run around the original Update and share
 * the same settings flag: Prefix suppresses the original, and Postfix re-implements it through
 * reflection on the presenter's private fields. The reimplemented logic tells a short tap of
 * button 13 from a hold, opens the menu only after a hold, and lets the gaze point move the
 * selector while the menu is open. Releasing the button crafts whatever combination is selected.
 */
using Harmony;
using Tobii.Gaming;
using UnityEngine;
using Beam.UI;
using System.Collections.Generic;
using Beam.Crafting;
using Beam;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(Beam.UI.QuickCrafterMenuPresenter))]
    [HarmonyPatch("Update")]
    class QuickCrafterMenuPresenterPatch
    {
        /// <summary>
        /// Returning false makes Harmony skip the original Update, so with radial menus enabled
        /// only Postfix's logic runs; with them disabled the original Update runs unchanged.
        /// </summary>
        public static bool Prefix(Beam.UI.QuickCrafterMenuPresenter __instance)
        {
            return !(SettingsManager.GetSettings().RadialMenus.Enabled);
        }

        public static void Postfix(Beam.UI.QuickCrafterMenuPresenter __instance)
        {
            // The original Update has already run in this case, so only the selector image is
            // restored, since the gaze path may have hidden it in an earlier frame.
            if (!SettingsManager.GetSettings().RadialMenus.Enabled)
            {
                SetSelectorImageEnabled(__instance, true);
                return;
            }

            if (Utils.GetPrivateField<bool>(__instance, "_open") && Utils.GetPrivateField<IPlayer>(__instance, "_player").Statistics.KnockedOut)
            {
                __instance.Hide();
                return;
            }

            // _time stays true from the button press until the code decides whether the press was
            // a tap or a hold.
            if (Utils.GetPrivateField<bool>(__instance, "_time"))
            {
                Utils.SetPrivateField<float>(__instance, "_timer", Utils.GetPrivateField<float>(__instance, "_timer") + Time.deltaTime);
                // While the button is still held and no more than 0.25 s have passed, keep
                // waiting. For example, if it is still held at 0.1 s this returns; if it was
                // released at 0.1 s, control falls through to the tap check.
                if (Utils.GetPrivateField<float>(__instance, "_timer") <= 0.25f && Utils.GetPrivateField<IPlayer>(__instance, "_player").Input.GetButton(13))
                {
                    return;
                }
                Utils.SetPrivateField<bool>(__instance, "_time", false);
                // A release before 0.25 s counts as a tap and goes to OnCrafterKeyFellThrough
                // instead of opening the menu.
                if (Utils.GetPrivateField<float>(__instance, "_timer") < 0.25f)
                {
                    Utils.InvokePrivateMethod(__instance, "OnCrafterKeyFellThrough");
                    return;
                }
                if (!__instance.CanOpen)
                {
                    return;
                }
                // After a hold, the crafting data is rebuilt, and the menu opens only if at least
                // one group exists; otherwise the _declined event is raised, if one is set.
                Utils.SetPrivateField<IList<IList<CraftingData>>>(__instance, "_craftingData", Utils.InvokePrivateMethod<IList<IList<CraftingData>>>(__instance, "GetCraftingData"));
                if (Utils.GetPrivateField<IList<IList<CraftingData>>>(__instance, "_craftingData") != null && Utils.GetPrivateField<IList<IList<CraftingData>>>(__instance, "_craftingData").Count > 0)
                {
                    __instance.Show();
                    return;
                }
                if (Utils.GetPrivateField<UnityEngine.Events.UnityEvent>(__instance, "_declined") != null)
                {
                    Utils.GetPrivateField<UnityEngine.Events.UnityEvent>(__instance, "_declined").Invoke();
                    return;
                }
            }
            else
            {
                // A fresh press restarts the timer, and the tap-or-hold branch above takes over
                // from the next frame.
                if (Utils.GetPrivateField<IPlayer>(__instance, "_player").Input.GetButtonDown(13))
                {
                    Utils.SetPrivateField<float>(__instance, "_timer", 0f);
                    Utils.SetPrivateField<bool>(__instance, "_time", true);
                }
                if (!Utils.GetPrivateField<bool>(__instance, "_open"))
                {
                    return;
                }

                GazePoint gazePoint = TobiiAPI.GetGazePoint();
                // A gaze sample is used only if it is at most 1 second old; the game's own
                // selector image is then hidden while gaze drives the selector across 8 unshifted
                // items. Otherwise the game's UpdateSelector runs with the image shown.
                if (gazePoint.IsRecent(1f))
                {
                    SetSelectorImageEnabled(__instance, false);
                    RadialMenuUtility.UpdateSelectorByGazePoint(__instance, gazePoint, 8, false, 4f);
                }
                else
                {
                    SetSelectorImageEnabled(__instance, true);
                    Utils.GetPrivateField<Beam.UI.QuickCrafterRadialMenuPresenter>(__instance, "_radialPresenter").UpdateSelector();
                }
                // The menu stays open while the button is held; releasing it selects whatever
                // element the selector is on.
                if (Utils.GetPrivateField<IPlayer>(__instance, "_player").Input.GetButton(13))
                {
                    return;
                }
                Utils.GetPrivateField<Beam.UI.QuickCrafterRadialMenuPresenter>(__instance, "_radialPresenter").SelectCurrentElement();
                __instance.Hide();
                // The chosen combination is crafted, stored as PreviousComboName, and cleared, so
                // the next release does not craft it again.
                if (Utils.GetPrivateField<CraftingCombination>(__instance, "_currentCombination") != null)
                {
                    Utils.GetPrivateField<Beam.Crafting.Crafter>(__instance, "_crafter").ReplicatedCraft(Utils.GetPrivateField<CraftingCombination>(__instance, "_currentCombination"));
                    Utils.GetPrivateField<Beam.UI.QuickCrafterRadialMenuPresenter>(__instance, "_radialPresenter").PreviousComboName = Utils.GetPrivateField<CraftingCombination>(__instance, "_currentCombination").Name;
                    Utils.SetPrivateField<CraftingCombination>(__instance, "_currentCombination", null);
                    return;
                }
                Utils.GetPrivateField<IPlayer>(__instance, "_player").PlayerUI.Refresh(RefreshUIMode.MinimapOnly);
            }
        }

        /// <summary>
        /// Does nothing if either the radial presenter or its View is missing.
        /// </summary>
        private static void SetSelectorImageEnabled(QuickCrafterMenuPresenter __instance, bool enabled)
        {
            Beam.UI.QuickCrafterRadialMenuPresenter radialPresenter = Utils.GetPrivateField<Beam.UI.QuickCrafterRadialMenuPresenter>(__instance, "_radialPresenter");
            if (radialPresenter == null)
                return;

            Beam.UI.UQuickCrafterRadialMenuViewAdapter view = Utils.GetPrivateProperty<Beam.UI.UQuickCrafterRadialMenuViewAdapter>(radialPresenter, "View");
            if (view != null)
            {
                view.SelectorImage.Enabled = enabled;
            }
        }
    }
}
