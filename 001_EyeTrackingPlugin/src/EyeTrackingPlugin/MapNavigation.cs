/*
 * Moves and zooms the game camera toward a ground point picked from a screen position, and lets
 * zoom go past the camera's normal maximum by stretching the far distance in its private settings.
 * Each frame, MoveTo calls ZoomIn and then lerps the look-at point, and it reports completion only
 * once both have settled. A zoom level above 1 is stored as extra DistFar measured against the
 * defaults captured at creation. GetCurrentZoomLevel decodes this with the inverse formula, so it
 * and ZoomTo must change together.
 */
using Realmforge.Client;
using Realmforge.Client.GodsCamera;
using UnityEngine;

namespace EyeTrackingPlugin
{
    public class MapNavigation : MapNavigationBase
    {
        /// <summary>
        /// Read once when the component is created and used as the baseline for every zoom level
        /// above 1.
        /// </summary>
        private readonly CamSettings _defaultSettings = Utils.GetPrivateField<CamSettings>(GlobalsGame.GodsCamera, "settingsCurrent");
        private float _cameraSpeed = 10f;
        private Vector3? _lastGroundPosition = null;

        private void Update()
        {
            // Read every frame, so a changed key setting applies without a restart.
            this.NavigationKey = (KeyCode)SettingsManager.GetSettings().CenterAtGaze.CenterKey;
            this.MediumZoomLevel = 0.8f;
            this.TargetZoomOutLevel = 2f;
        }

        private Transform CameraTransform => GlobalsGame.GodsCamera.Camera.transform;

        private Camera Camera => GlobalsGame.GodsCamera.Camera;

        protected override float GetCurrentZoomLevel()
        {
            var currentSettings = Utils.GetPrivateField<CamSettings>(GlobalsGame.GodsCamera, "settingsCurrent");
            if (GlobalsGame.GodsCamera.ZoomPercentage < 1f)
            {
                return GlobalsGame.GodsCamera.ZoomPercentage;
            }
            // Example: DistNear 10, default DistFar 50, current DistFar 70 gives (70-50)/(50-10) =
            // 0.5, so a ZoomPercentage of 1 reports 1.5.
            float farDistanceIncrease = (currentSettings.DistFar - _defaultSettings.DistFar) / (_defaultSettings.DistFar - _defaultSettings.DistNear);
            return GlobalsGame.GodsCamera.ZoomPercentage + farDistanceIncrease;
        }

        protected override bool IsInteractionAllowed()
        {
            return SettingsManager.GetSettings().CenterAtGaze.Enabled && 
                   !CameraInputMode.BlockScroll && !CinematicManagerClient.IsCinematicModeEnabled();
        }

        protected override bool ZoomOut(float currentZoomLevel, float targetZoomLevel)
        {
            bool zoomedOut = false;
            // The 0.005 tolerance is needed because the lerp in ZoomTo approaches the target
            // without ever reaching it exactly.
            if (currentZoomLevel < targetZoomLevel - 0.005f)
            {
                ZoomTo(currentZoomLevel, targetZoomLevel);
            }
            else
            {
                zoomedOut = true;
            }
            return zoomedOut;
        }

        protected bool ZoomIn(float targetZoomLevel)
        {
            float currentZoomLevel = GetCurrentZoomLevel();

            bool zoomedIn = false;
            if (currentZoomLevel > targetZoomLevel + 0.005f)
            {
                ZoomTo(currentZoomLevel, targetZoomLevel);
            }
            else
            {
                zoomedIn = true;
            }
            return zoomedIn;
        }

        protected override bool MoveTo(Vector3 targetGroundPosition, float targetZoomLevel)
        {
            bool zoomedIn = ZoomIn(targetZoomLevel);

            Vector3 groundPosition = GlobalsGame.GodsCamera.LookAtPosition.ToVector3(0f);
            // At 60 fps this moves about 10/60 of the remaining distance per frame; a frame of 0.1
            // s or longer makes Lerp clamp and jump straight to the target.
            float move = Time.unscaledDeltaTime * _cameraSpeed;
            Vector3 interpolatedGroundPosition = Vector3.Lerp(groundPosition, targetGroundPosition, move);

            Vector2 groundPositionDelta = new Vector2(interpolatedGroundPosition.x - groundPosition.x, interpolatedGroundPosition.z - groundPosition.z);
            bool cameraMoveFinished = groundPositionDelta.magnitude < 0.05f;
            if (_lastGroundPosition != null)
            {
                Vector2 prevGroundPositionDelta = new Vector2(interpolatedGroundPosition.x - _lastGroundPosition.Value.x, interpolatedGroundPosition.z - _lastGroundPosition.Value.z);
                // The move also counts as finished when this frame's step is no shorter than the
                // distance from last frame's position, for example when the camera did not
                // actually move.
                cameraMoveFinished = cameraMoveFinished || groundPositionDelta.magnitude >= prevGroundPositionDelta.magnitude;
            }

            GlobalsGame.GodsCamera.MoveCameraTo(interpolatedGroundPosition);
            // The position from before this frame's move is stored for the comparison on the next
            // call.
            _lastGroundPosition = groundPosition;

            return zoomedIn && cameraMoveFinished;
        }

        private void ZoomTo(float currentZoomLevel, float targetZoomLevel)
        {
            float move = Time.unscaledDeltaTime * _cameraSpeed;
            currentZoomLevel = Mathf.Lerp(currentZoomLevel, targetZoomLevel, move);
            var settings = Utils.GetPrivateField<CamSettings>(GlobalsGame.GodsCamera, "settingsCurrent");
            if (currentZoomLevel > 1f)
            {
                GlobalsGame.GodsCamera.ZoomPercentage = 1f;
                // Inverse of GetCurrentZoomLevel: zoom 1.5 with DistNear 10 and DistFar 50 gives
                // 50 + 0.5*40 = 70. Mathf.Lerp clamps t to 1 here, so the clip plane becomes
                // ClipFarFar.
                settings.DistFar = _defaultSettings.DistFar + ((currentZoomLevel - 1f) * (_defaultSettings.DistFar - _defaultSettings.DistNear));
                GlobalsGame.GodsCamera.Camera.farClipPlane = Mathf.Lerp(settings.ClipFarNear, settings.ClipFarFar, currentZoomLevel);
            }
            else
            {
                GlobalsGame.GodsCamera.ZoomPercentage = currentZoomLevel;
                settings.DistFar = _defaultSettings.DistFar;
            }
            // Written back through reflection so the camera picks up the new DistFar.
            Utils.SetPrivateField<CamSettings>(GlobalsGame.GodsCamera, "settingsCurrent", settings);
        }

        protected override Vector3 ProjectScreenPointToGroundPosition(Vector2 screenPoint)
        {
            Vector3 structPosition;
            if (Picking.PickDungeon(this.Camera.ScreenPointToRay(screenPoint), Picking.PickMode.Floors, out structPosition))
            {
                return structPosition;
            }
            // If no floor is hit, returning the current look-at point leaves the camera where it
            // is.
            return GlobalsGame.GodsCamera.LookAtPosition.ToVector3(0f);
        }

        protected override void DoOptionalInitializeInteractionWork()
        {
            // Cleared so the first MoveTo of a new interaction does not compare against a position
            // from an earlier one.
            _lastGroundPosition = null;
        }
    }
}
