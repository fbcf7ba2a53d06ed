/*
 * Patches game methods with Harmony so that gaze from the Tobii eye tracker drives them. Three UI
 * position updates are wrapped: the extended-view component rotates the main camera before the
 * original runs and resets it afterwards, so positions are computed against the rotated camera.
 * When gaze interaction is on, enemy aiming is replaced: the prefix skips the original and the
 * postfix picks the target along the ray through the gaze point. A MonoBehaviour feeds the gaze
 * offset from screen centre into the power wheel each frame.
 */
using Harmony;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.UI;
using Tobii.Gaming;
using static Constants;
using static LDK;
using static UnityEngine.Object;

namespace EyeTrackingPlugin
{
    [HarmonyPatch(typeof(EnemyUIElements))]
    [HarmonyPatch("UpdateUI")]
    public class EnemyUIElementsUpdateUIPatch
    {
        /// <summary>
        /// Walks from the game manager singleton to the camera controller's extended-view
        /// component; each ?. yields null as soon as a link is missing, for example when there is
        /// no player.
        /// </summary>
        public static ExtendedViewThirdPerson ExtendedView
        {
            get
            {
                return MonoSingleton<GameManager>.
                    instance?.
                    player?.
                    GetComponent<PlayerController>()?.
                    cameraController?.
                    GetComponent<ExtendedViewThirdPerson>();
            }
        }

        /// <summary>
        /// Returning true lets the original UpdateUI run on the rotated camera, and Postfix undoes
        /// the rotation afterwards, so the rotate and reset calls must stay paired.
        /// </summary>
        public static bool Prefix(EnemyUIElements __instance)
        {
            ExtendedView.RotateMainCamera();
            return true;
        }

        public static void Postfix(EnemyUIElements __instance)
        {
            ExtendedView.ResetMainCamera();
        }
    }

    [HarmonyPatch(typeof(ObjectiveUI))]
    [HarmonyPatch("UpdateInterfacePos")]
    public class ObjectiveUIUpdateInterfacePosPatch
    {
        /// <summary>
        /// Same lookup as in EnemyUIElementsUpdateUIPatch.
        /// </summary>
        public static ExtendedViewThirdPerson ExtendedView
        {
            get
            {
                return MonoSingleton<GameManager>.
                    instance?.
                    player?.
                    GetComponent<PlayerController>()?.
                    cameraController?.
                    GetComponent<ExtendedViewThirdPerson>();
            }
        }

        public static bool Prefix(ObjectiveUI __instance)
        {
            ExtendedView.RotateMainCamera();
            return true;
        }

        public static void Postfix(ObjectiveUI __instance)
        {
            ExtendedView.ResetMainCamera();
        }
    }

    [HarmonyPatch(typeof(CommunicationSignal))]
    [HarmonyPatch("updateSignalQuadPos")]
    public class CommunicationSignalUpdateSignalQuadPosPatch
    {
        /// <summary>
        /// Same lookup as in EnemyUIElementsUpdateUIPatch.
        /// </summary>
        public static ExtendedViewThirdPerson ExtendedView
        {
            get
            {
                return MonoSingleton<GameManager>.
                    instance?.
                    player?.
                    GetComponent<PlayerController>()?.
                    cameraController?.
                    GetComponent<ExtendedViewThirdPerson>();
            }
        }

        public static bool Prefix(CommunicationSignal __instance)
        {
            ExtendedView.RotateMainCamera();
            return true;
        }

        public static void Postfix(CommunicationSignal __instance)
        {
            ExtendedView.ResetMainCamera();
        }
    }

    [HarmonyPatch(typeof(AssassinationSystemsController))]
    [HarmonyPatch("UpdateAimedEnemy")]
    public class AssassinationSystemsControllerUpdateAimedEnemyPatch
    {
        /// <summary>
        /// Same lookup, returned as ExtendedView; the two camera properties used in Postfix are
        /// read through that type.
        /// </summary>
        private static ExtendedView ExtendedView
        {
            get
            {
                return MonoSingleton<GameManager>.
                    instance?.
                    player?.
                    GetComponent<PlayerController>()?.
                    cameraController?.
                    GetComponent<ExtendedViewThirdPerson>();
            }
        }

        /// <summary>
        /// Gaze targeting applies only when the setting is on and the current gaze point is both
        /// valid and not stale; the check queries the tracker again on each access.
        /// </summary>
        private static Boolean IsEnabled
        {
            get
            {
                return SettingsManager.GetSettings().InteractAtGaze.Enabled &&
                    TobiiAPI.GetGazePoint().IsValid &&
                    !Utils.IsStale(TobiiAPI.GetGazePoint());
            }
        }

        /// <summary>
        /// When gaze is enabled this returns false, so Harmony skips the original and only Postfix
        /// sets aimedEnemy; otherwise the original runs and Postfix still runs after it.
        /// </summary>
        public static Boolean Prefix(AssassinationSystemsController __instance)
        {
            return !IsEnabled;
        }

        public static void Postfix(AssassinationSystemsController __instance)
        {
            // We have to reimplement the entire UpdateAimedEnemy method. :(

            Single markAngle = Utils.GetPrivateField<Single>(
                __instance, "markAngle");
            // Stays null if no enemy passes both the angle and line-of-sight tests, which clears
            // the aimed enemy.
            EnemyController aimedEnemy = null;

            GameObject camera;
            Vector3 cameraForward;

            // With gaze, the search direction is the ray through the gaze point on the
            // extended-view camera; without it, the forward axis of the camera without extended
            // view.
            if (IsEnabled)
            {
                camera = ExtendedView == null
                    ? null
                    : ExtendedView.CameraWithExtendedView.gameObject;
                if (camera == null)
                {
                    // No custom camera (likely in a cutscene)
                    return;
                }
                Vector2 gazePoint = TobiiAPI.GetGazePoint().Screen;
                cameraForward = camera.GetComponent<Camera>().
                    ScreenPointToRay(new Vector3(gazePoint.x, gazePoint.y, 10)).
                    direction;
            }
            else
            {
                camera = ExtendedView == null
                    ? null
                    : ExtendedView.CameraWithoutExtendedView.gameObject;
                if (camera == null)
                {
                    return;
                }
                cameraForward = camera.transform.forward;
            }

            List<Transform> enemiesInDistance =
                __instance.GetEnemiesInDistance(
                    __instance.transform.position,
                    __instance.shadowSystemsController.markDistance);

            // Each enemy within markDistance of the controller is measured from the camera to its
            // chest bone.
            for (Int32 i = 0; i < enemiesInDistance.Count; i++)
            {
                Transform chest =
                    enemiesInDistance[i].GetComponent<EnemyController>().
                    boneChest;
                Vector3 enemyDir =
                    (chest.position - camera.transform.position).normalized;

                Single angleBetweenCameraAndEnemy =
                    Vector3.Angle(cameraForward, enemyDir);

                // markAngle starts as the controller's field and shrinks to each accepted enemy's
                // angle, so a later enemy wins only if it is nearer the search direction; with
                // markAngle 15, enemies at 10° then 6° both pass, and the 6° one is kept.
                if (angleBetweenCameraAndEnemy < markAngle)
                {
                    Vector3 chestPosOffset = chest.position;
                    // The ray length is the camera-to-chest distance, capped at 100 units.
                    Single distance = Mathf.Min(
                        Vector3.Distance(
                            camera.transform.position,
                            chestPosOffset),
                        100);
                    // Line-of-sight test against objects and enemies: the enemy is accepted only
                    // if the first thing hit carries the "Enemy" tag.
                    if (Physics.Raycast(
                        camera.transform.position,
                        enemyDir,
                        out RaycastHit hitInfo,
                        distance,
                        GetCollisionLayerMask(
                            Constants.COL_LAYER_MASKS.OBJECTS_AND_ENEMIES)))
                    {
                        // We hit something
                        if (hitInfo.transform.CompareTag("Enemy"))
                        {
                            // The closest thing we found was an enemy
                            markAngle = angleBetweenCameraAndEnemy;
                            aimedEnemy = enemiesInDistance[i].GetComponent<EnemyController>();
                        }
                    }
                }
            }
            // Assigned even when null, replacing any earlier target.
            __instance.aimedEnemy = aimedEnemy;
        }
    }

    /// <summary>
    /// Each frame, turns where the user looks relative to the screen centre into the power wheel's
    /// selection direction.
    /// </summary>
    public class RadialMenu: MonoBehaviour
    {
        private void Update()
        {
            if (!SettingsManager.GetSettings().RadialMenus.Enabled)
            {
                return;
            }

            UI_PowerWheel uiPowerWheel = MonoSingleton<GameManager>.
                instance?.
                uiPowerWheel;

            // The centre sits slightly above mid-height: on a 1920x1080 screen it is (960, 567).
            Vector2 center =
                new Vector2(0.5f * Screen.width, 0.525f * Screen.height);

            GazePoint gazePoint = TobiiAPI.GetGazePoint();
            if (!gazePoint.IsValid || Utils.IsStale(gazePoint))
            {
                return;
            }

            // Dividing by screen height makes the offset resolution-independent; gaze at (1060,
            // 567) on 1920x1080 gives about (0.093, 0).
            Vector2 offsetFromCenter = new Vector2(
                gazePoint.Screen.x - center.x,
                gazePoint.Screen.y - center.y) / Screen.height;

            // Gaze farther than 0.2 screen heights from the centre counts as no selection: at
            // (1300, 567) the length 0.315 is replaced by zero.
            if (offsetFromCenter.magnitude > 0.2f)
            {
                offsetFromCenter = new Vector2();
            }

            // Scaling by 100 gives a written vector of length 0 to 20; the field is set by name,
            // so it must match the private field in UI_PowerWheel.
            Utils.SetPrivateField<Vector2>(
                uiPowerWheel, "powerWheelDirection", offsetFromCenter*100);
        }
    }
}
