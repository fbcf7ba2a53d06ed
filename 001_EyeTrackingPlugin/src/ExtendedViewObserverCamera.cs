/*
 * Moves the observer camera's parent transform to a pose offset by the eye tracker's extended-view
 * Pitch and Yaw just before culling, then hands the camera to UpdateCameraWithExtendedView.
 * OnPreCull first decides IsEnabled from the settings, the game state and the ObserverController's
 * input and freeze flags. It then reads the controller's private smoothing, offset and distance
 * values by reflection and repeats its placement steps with the extra angles: smoothing the
 * reference point, blending toward the pivot for first-person view, and pulling the camera in
 * front of obstacles. The parent's pose from before the change is passed to two coroutines started
 * on this component.
 */
using EyeTrackingPlugin;
using UnityEngine;

public class ExtendedViewObserverCamera : ExtendedView
{
    private Vector2 _crosshairScreenPosition;
    private ObserverController _observerController;
    private Transform _cube;

    /// <summary>
    /// Lazily looks up the controller on this object or a parent and caches it, so later frames
    /// skip the search.
    /// </summary>
    private ObserverController ObserverController
    {
        get
        {
            return this._observerController != null ? this._observerController : this._observerController = this.GetComponentInParent<ObserverController>();
        }
    }

    protected void OnPreCull()
    {
        // Extended view needs the setting on, the Observer or Overworld state, an enabled and
        // unfrozen controller with input allowed, and no sync to the player.
        IsEnabled = EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.Enabled && (Game.instance.state == Game.GameState.Observer || Game.instance.state == Game.GameState.Overworld) && (ObserverController.enabled && !global::ObserverController.instance.disableInput && !ObserverController.observerFreeze) && !ObserverController.syncToPlayer;
        // Saved before the parent is moved so the coroutines below get the controller's own pose.
        Quaternion originalRotation = this.transform.parent.rotation;
        Vector3 originalPosition = this.transform.parent.position;
        // These reflected values are local copies, so the smoothing and blend changes below never
        // reach the controller's fields.
        Vector3 cameraAdjustPosition = Utils.GetPrivateField<Vector3>(ObserverController, "_cameraAdjustPos");
        float smoothingTime = Utils.GetPrivateField<float>(ObserverController, "_smoothingTime");
        float adjustViewPosition = Utils.GetPrivateField<float>(ObserverController, "_adjustViewPos");
        float cameraToPlayerDistance = Utils.GetPrivateField<float>(ObserverController, "_cameraToPlayerDist");

        if (ObserverController != null && !ObserverController.disableInput && IsEnabled)
        {
            // Pitch is subtracted and Yaw added, so gaze offsets stack on the controller's own
            // angles before the same clamps apply.
            float angle = ObserverController.angleV - Pitch;
            float yaw = ObserverController.angleH + Yaw;
            float clampedAngle = Mathf.Clamp(angle, ObserverController.minAngleV, ObserverController.maxAngleV);
            float horizontalAngle = Utils.InvokePrivateMethod<float>(ObserverController, "ClampAngle", new object[1]
            {
                yaw
            });
            float verticalAngle = Utils.InvokePrivateMethod<float>(ObserverController, "ClampAngle", new object[1]
            {
                clampedAngle
            });
            Quaternion cameraRotation = Quaternion.Euler(-verticalAngle, horizontalAngle, 0.0f);
            // Only the height is smoothed toward camRefPos; x and z are snapped to it on the next
            // two lines.
            cameraAdjustPosition = ObserverController.syncToPlayer ? ObserverController.camRefPos : Vector3.Lerp(cameraAdjustPosition, ObserverController.camRefPos, smoothingTime * Time.deltaTime);
            cameraAdjustPosition.x = ObserverController.camRefPos.x;
            cameraAdjustPosition.z = ObserverController.camRefPos.z;
            Quaternion playerYawRotation = Quaternion.Euler(0.0f, ObserverController.angleH, 0.0f);
            Vector3 desiredPosition = cameraAdjustPosition + playerYawRotation * ObserverController.pivotOffset + cameraRotation * ObserverController.cameraOffset;
            Vector3 pivotPosition = cameraAdjustPosition + playerYawRotation * ObserverController.playerOffset;
            // In view type 0 the blend moves 2 units per second toward 0.5 while the view changes
            // and back toward 0 when leaving first-person; other view types are held at 0.5.
            if (PlayerState.instance.currentViewType == 0)
            {
                if (PlayerState.instance.viewTypeChanging && adjustViewPosition < 0.5)
                {
                    adjustViewPosition += Time.deltaTime * 2f;
                    if (adjustViewPosition > 0.5)
                    {
                        adjustViewPosition = 0.5f;
                    }
                }
                else if (PlayerController.instance.leaveFPV && adjustViewPosition > 0.0)
                {
                    adjustViewPosition -= Time.deltaTime * 2f;
                    if (adjustViewPosition < 0.0)
                    {
                        adjustViewPosition = 0.0f;
                    }
                }
            }
            else
            {
                adjustViewPosition = 0.5f;
            }
            // The blend pulls the camera toward the pivot, so 0.5 puts it halfway along the line
            // to the pivot.
            if (adjustViewPosition > 0.0)
                desiredPosition = Vector3.Lerp(desiredPosition, pivotPosition, adjustViewPosition);
            float distance = Vector3.Distance(desiredPosition, pivotPosition);
            float cameraDistance = Mathf.Lerp(cameraToPlayerDistance, distance, 5f * Time.deltaTime);
            Vector3 direction = (desiredPosition - pivotPosition) / distance;
            // Keeps the camera this far short of any hit; a hit at 3.0 leaves a camera distance of
            // 2.3 from the pivot.
            float clipMargin = 0.7f;
            RaycastHit hitInfo;
            if (Physics.Raycast(pivotPosition, direction, out hitInfo, cameraDistance + clipMargin, ObserverController.hitMask))
                cameraDistance = hitInfo.distance - clipMargin;
            Vector3 cameraPosition = pivotPosition + direction * cameraDistance;
            this.transform.parent.rotation = cameraRotation;
            this.transform.parent.position = cameraPosition;
            // Both coroutines get the parent transform and the pose saved before it was
            // overwritten.
            this.StartCoroutine(this.ResetCameraWorld(originalRotation, this.transform.parent));
            this.StartCoroutine(this.ResetTransformPosition(this.transform.parent, originalPosition));
        }

        // Runs whether or not the pose was changed, so the camera is updated on every cull.
        var camera = this.GetComponent<Camera>();
        this.UpdateCameraWithExtendedView(camera);
    }
}
