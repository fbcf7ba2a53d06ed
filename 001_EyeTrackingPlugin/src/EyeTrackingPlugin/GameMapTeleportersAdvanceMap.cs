/*
 * Hooks the game's world-map and area-map advance steps with Harmony so that, after each step
 * runs, the teleporter selection follows where the player is looking. Both patch classes hold the
 * same logic. When gaze interaction is enabled and the Tobii gaze sample is recent, the gaze's
 * screen position is converted to world space and compared with each activated teleporter's icon
 * for the current map mode. A hit is passed to the private ChangeSelection method through
 * reflection, replacing whatever selection the original step left.
 */
using Harmony;
using UnityEngine;
using Tobii.Gaming;
using Game;
using Game.UI.Cameras.System;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(GameMapTeleporters))]
    [HarmonyPatch("AdvanceWorldMap")]
    public class GameMapTeleportersAdvanceWorldMapPatch
    {
        /// <summary>
        /// Returning true lets Harmony run the original AdvanceWorldMap. The gaze logic runs only
        /// in the postfix, after the game's own handling.
        /// </summary>
        public static bool Prefix(GameMapTeleporters __instance)
        {
            return true;
        }

        public static void Postfix(GameMapTeleporters __instance)
        {
            // Check if the user is looking at a teleporter
            GazePoint gazePoint = TobiiAPI.GetGazePoint();
            var settings = SettingsManager.GetSettings();
            if (settings.InteractAtGaze.Enabled && gazePoint.IsRecent())
            {
                // -1 means no teleporter is under the gaze. It is never a valid index, so with no
                // match the selection is left unchanged.
                int activeGazeTeleporterIndex = -1;

                if (GameMapTransitionManager.Instance.InWorldMapMode)
                {
                    for (int i = 0; i < __instance.Teleporters.Count; i++)
                    {
                        GameMapTeleporter teleporter = __instance.Teleporters[i];
                        // Teleporters that are not activated cannot be chosen by gaze.
                        if (!teleporter.Activated)
                        {
                            continue;
                        }

                        // The gaze point is given z = 0 before conversion. A match needs a
                        // distance under 1.0. The loop keeps going after a hit, so if two icons
                        // are both in range, the higher index wins.
                        if (Vector2.Distance(GUICamera.ScreenToWorldPoint(new Vector3(gazePoint.Screen.x, gazePoint.Screen.y, 0)), teleporter.WorldMapIconPosition) < 1.0)
                        {
                            activeGazeTeleporterIndex = i;
                        }
                    }
                }

                // This is a separate if, not an else. If both mode flags are true, a hit in this
                // pass replaces one found in the world-map pass.
                if (GameMapTransitionManager.Instance.InAreaMapMode)
                {
                    for (int i = 0; i < __instance.Teleporters.Count; i++)
                    {
                        GameMapTeleporter teleporter = __instance.Teleporters[i];
                        if (!teleporter.Activated)
                        {
                            continue;
                        }

                        if (Vector2.Distance(GUICamera.ScreenToWorldPoint(new Vector3(gazePoint.Screen.x, gazePoint.Screen.y, 0)), teleporter.AreaMapIconPosition) < 1.0)
                        {
                            activeGazeTeleporterIndex = i;
                        }
                    }
                }

                if (activeGazeTeleporterIndex != -1)
                {
                    // ChangeSelection is reached by name through reflection, with the index as its
                    // only argument. The string must match the game's private method name.
                    Utils.InvokePrivateMethod(__instance, "ChangeSelection", new object[] {activeGazeTeleporterIndex});
                }
            }
        }
    }


    [HarmonyPatch(typeof(GameMapTeleporters))]
    [HarmonyPatch("AdvanceAreaMap")]
    public class GameMapTeleportersAdvanceAreaMapPatch
    {
        /// <summary>
        /// Same pass-through as the world-map prefix: the original AdvanceAreaMap always runs.
        /// </summary>
        public static bool Prefix(GameMapTeleporters __instance)
        {
            return true;
        }

        /// <summary>
        /// The body matches the world-map postfix, so both map modes are checked here too, not only
        /// the area map.
        /// </summary>
        public static void Postfix(GameMapTeleporters __instance)
        {
            // Check if the user is looking at a teleporter
            GazePoint gazePoint = TobiiAPI.GetGazePoint();
            var settings = SettingsManager.GetSettings();
            if (settings.InteractAtGaze.Enabled && gazePoint.IsRecent())
            {
                int activeGazeTeleporterIndex = -1;

                if (GameMapTransitionManager.Instance.InWorldMapMode)
                {
                    for (int i = 0; i < __instance.Teleporters.Count; i++)
                    {
                        GameMapTeleporter teleporter = __instance.Teleporters[i];
                        if (!teleporter.Activated)
                        {
                            continue;
                        }

                        if (Vector2.Distance(GUICamera.ScreenToWorldPoint(new Vector3(gazePoint.Screen.x, gazePoint.Screen.y, 0)), teleporter.WorldMapIconPosition) < 1.0)
                        {
                            activeGazeTeleporterIndex = i;
                        }
                    }
                }

                if (GameMapTransitionManager.Instance.InAreaMapMode)
                {
                    for (int i = 0; i < __instance.Teleporters.Count; i++)
                    {
                        GameMapTeleporter teleporter = __instance.Teleporters[i];
                        if (!teleporter.Activated)
                        {
                            continue;
                        }

                        if (Vector2.Distance(GUICamera.ScreenToWorldPoint(new Vector3(gazePoint.Screen.x, gazePoint.Screen.y, 0)), teleporter.AreaMapIconPosition) < 1.0)
                        {
                            activeGazeTeleporterIndex = i;
                        }
                    }
                }

                if (activeGazeTeleporterIndex != -1)
                {
                    Utils.InvokePrivateMethod(__instance, "ChangeSelection", new object[] {activeGazeTeleporterIndex});
                }
            }
        }
    }

}
