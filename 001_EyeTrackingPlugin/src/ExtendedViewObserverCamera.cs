using EyeTrackingPlugin;
using UnityEngine;

/// <summary>
/// Camera extension that recomputes the observer camera pose from the controller's own state plus
/// the gaze-driven pitch and yaw, so the extended view is applied before culling.
/// </summary>
public class ExtendedViewObserverCamera : ExtendedView
{
    private Vector2 _crosshairScreenPosition;
    private ObserverController _observerController;
    private Transform _cube;

    private ObserverController ObserverController
    {
        get
        {
            // Looked up once and cached; stays null if no ObserverController is found among the
            // parents.
            return this._observerController != null ? this._observerController : this._observerController = this.GetComponentInParent<ObserverController>();
        }
    }

    protected void OnPreCull()
    {
        // The extended view is active only in observer or overworld state, with input live, not
        // frozen and not synced to the player.
        IsEnabled = EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.Enabled && (Game.instance.state == Game.GameState.Observer || Game.instance.state == Game.GameState.Overworld) && (ObserverController.enabled && !global::ObserverController.instance.disableInput && !ObserverController.observerFreeze) && !ObserverController.syncToPlayer;
        // The parent's pose before the change, restored later by the coroutines.
        Quaternion rotation = this.transform.parent.rotation;
        Vector3 position1 = this.transform.parent.position;
        // Read from the controller's private state each frame; changes made here are never written
        // back, so the controller's own smoothing is left untouched.
        Vector3 privateField = Utils.GetPrivateField<Vector3>((object) ObserverController, "_cameraAdjustPos");
        float privateField2 = Utils.GetPrivateField<float>((object) ObserverController, "_smoothingTime");
        float privateField3 = Utils.GetPrivateField<float>((object) ObserverController, "_adjustViewPos");
        float privateField4 = Utils.GetPrivateField<float>((object) ObserverController, "_cameraToPlayerDist");

        if (ObserverController != null && !ObserverController.disableInput && IsEnabled)
        {
            // Pitch is subtracted and yaw added, so the gaze offsets are applied on top of the
            // controller's current angles before clamping.
            float angle = ObserverController.angleV - Pitch;
            float yaw = ObserverController.angleH + Yaw;
            float a1 = Mathf.Clamp(angle, ObserverController.minAngleV, ObserverController.maxAngleV);
            float num1 = Utils.InvokePrivateMethod<float>((object) ObserverController, "ClampAngle", new object[1]
            {
                (object) yaw
            });
            float num2 = Utils.InvokePrivateMethod<float>((object) ObserverController, "ClampAngle", new object[1]
            {
                (object) a1
            });
            Quaternion b = Quaternion.Euler(-num2, num1, 0.0f);
            Quaternion quaternion1 = b;
            // The smoothed reference follows only in height; x and z are then forced to the
            // reference, so only y lags behind.
            privateField = ObserverController.syncToPlayer ? ObserverController.camRefPos : Vector3.Lerp(privateField, ObserverController.camRefPos, privateField2 * Time.deltaTime);
            privateField.x = ObserverController.camRefPos.x;
            privateField.z = ObserverController.camRefPos.z;
            Quaternion quaternion2 = Quaternion.Euler(0.0f, ObserverController.angleH, 0.0f);
            Vector3 a2 = privateField + quaternion2 * ObserverController.pivotOffset + b * ObserverController.cameraOffset;
            Vector3 b1 = privateField + quaternion2 * ObserverController.playerOffset;
            if (PlayerState.instance.currentViewType == 0)
            {
                // Moves toward the first-person blend at 2 per second, capped at 0.5; at 60 fps
                // one step adds about 0.033.
                if (PlayerState.instance.viewTypeChanging && privateField3 < 0.5)
                {
                    privateField3 += Time.deltaTime * 2f;
                    if (privateField3 > 0.5)
                    {
                        privateField3 = 0.5f;
                    }
                }
                else if (PlayerController.instance.leaveFPV && privateField3 > 0.0)
                {
                    privateField3 -= Time.deltaTime * 2f;
                    if (privateField3 < 0.0)
                    {
                        privateField3 = 0.0f;
                    }
                }
            }
            else
            {
                privateField3 = 0.5f;
            }
            // A positive blend pulls the camera toward the player point; at 0.5 it sits halfway.
            if ((double) privateField3 > 0.0)
                a2 = Vector3.Lerp(a2, b1, privateField3);
            float num3 = Vector3.Distance(a2, b1);
            float num4 = Mathf.Lerp(privateField4, num3, 5f * Time.deltaTime);
            // Unit direction from the player point to the camera; a zero distance here would
            // divide by zero.
            Vector3 vector3 = (a2 - b1) / num3;
            // Keeps the camera 0.7 units in front of any hit surface, so it does not clip into
            // geometry.
            float num5 = 0.7f;
            RaycastHit hitInfo;
            if (Physics.Raycast(b1, vector3, out hitInfo, num4 + num5, (int) ObserverController.hitMask))
                num4 = hitInfo.distance - num5;
            Vector3 position2 = b1 + vector3 * num4;
            this.transform.parent.rotation = quaternion1;
            this.transform.parent.position = position2;
            // The parent pose is changed only for rendering and then restored, so the game logic
            // sees its own values.
            this.StartCoroutine(this.ResetCameraWorld(rotation, this.transform.parent));
            this.StartCoroutine(this.ResetTransformPosition(this.transform.parent, position1));
        }

        var camera = this.GetComponent<Camera>();
        this.UpdateCameraWithExtendedView(camera);
    }
}
