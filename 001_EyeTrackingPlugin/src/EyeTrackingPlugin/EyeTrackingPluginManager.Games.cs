using UnityEngine;

namespace EyeTrackingPlugin
{
    /// <summary>
    /// The features of the games built in this project, attached to each game's objects once they exist.
    /// </summary>
    public partial class EyeTrackingPluginManager
    {
        /// <summary>The third-person view the camera patches read.</summary>
        public static ExtendedViewThirdPerson ExtendedView { get; private set; }

        /// <summary>The first-person view the camera patches read.</summary>
        public static ExtendedViewFirstPerson ExtendedViewFirstPerson => global::EyeTrackingPlugin.ExtendedViewFirstPerson.Instance;

        /// <summary>Called by the follow-camera game's transpiled camera code (found by name).</summary>
        public static float extendedViewYaw() => ExtendedView != null ? ExtendedView.Yaw : 0f;

        public static float extendedViewPitch() => ExtendedView != null ? ExtendedView.Pitch : 0f;

        partial void AttachFeatures()
        {
            // Third-person adventure: the view turns its GameCamera; its HUD panels fade.
            if (ExtendedView == null && GameCamera.Instance != null)
            {
                ExtendedView = GameCamera.Instance.gameObject.AddComponent<ExtendedViewThirdPerson>();
                foreach (var panel in FindObjectsOfType<UIPanel>())
                {
                    panel.gameObject.AddComponent<CleanUIForNGuiPanel>();
                }
            }

            // First-person game driven by CameraControl: the view sits on its camera.
            if (ExtendedViewFirstPerson == null && FindObjectOfType<CameraControl>() is CameraControl control &&
                control.GetComponentInChildren<Camera>() is Camera camera)
            {
                camera.gameObject.AddComponent<ExtendedViewFirstPerson>();
            }

            // Shooter, survival and hacking games: the first-person view on the player's camera. The survival game's
            // mouse rotator turns its camera; the view turns the others'.
            if (ExtendedViewFirstPerson == null && PlayerCamera() is GameObject playerCamera)
            {
                playerCamera.AddComponent<ExtendedViewFirstPerson>().TurnsCamera = TheForest.Utils.LocalPlayer.MainCam == null;
            }

            // Game of PlayerMovement: its own first-person view (global namespace) on the player's camera.
            if (FindObjectOfType<PlayerMovement>() is PlayerMovement movement && movement.GetComponentInChildren<Camera>() is Camera movementCamera &&
                movementCamera.GetComponent<global::ExtendedViewFirstPerson>() == null)
            {
                movementCamera.gameObject.AddComponent<global::ExtendedViewFirstPerson>();
            }

            // Follow-camera game: the third-person view on its CameraManager.
            if (ExtendedView == null && PandoraSingleton<CameraManager>.Instance != null)
            {
                ExtendedView = PandoraSingleton<CameraManager>.Instance.gameObject.AddComponent<ExtendedViewThirdPerson>();
            }

            // Power wheel: the third-person view on the player's camera controller; no game code turns it, the view does.
            if (MonoSingleton<GameManager>.instance?.player?.GetComponent<PlayerController>()?.cameraController is GameObject controller &&
                controller.GetComponent<ExtendedViewThirdPerson>() == null)
            {
                controller.AddComponent<ExtendedViewThirdPerson>().TurnsCamera = true;
            }

            // Head look: the character looks back at the player.
            if (GetComponent<GazeAwareManager>() == null && FindObjectOfType<MotherHeadLook>() != null)
            {
                gameObject.AddComponent<GazeAwareManager>();
            }

            // Strategy map: center at gaze.
            if (GetComponent<MapNavigation>() == null && Realmforge.Client.GlobalsGame.GodsCamera != null)
            {
                gameObject.AddComponent<MapNavigation>();
            }

            // Power wheel: select by gaze.
            if (GetComponent<RadialMenu>() == null && MonoSingleton<GameManager>.instance?.uiPowerWheel != null)
            {
                gameObject.AddComponent<RadialMenu>();
            }
        }

        private static GameObject PlayerCamera() =>
            StageScript.Instance != null && StageScript.Instance.PlayerMove != null ? StageScript.Instance.PlayerMove.cameraObject :
            TheForest.Utils.LocalPlayer.MainCam != null ? TheForest.Utils.LocalPlayer.MainCam.gameObject :
            PluginUtilities.WorldManager.s_worldCamera != null ? PluginUtilities.WorldManager.s_worldCamera.gameObject : null;
    }
}
