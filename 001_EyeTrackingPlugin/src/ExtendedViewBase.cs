using System.Collections;
using Tobii.Gaming;
using UnityEngine;

/// <summary>
/// Turns a camera by the head pose, plus a gaze extension near the screen edges: Yaw (positive right) and Pitch
/// (Unity's x angle, positive down) ease toward their targets every frame. Subclasses decide in UpdateTransform
/// when the view is enabled or locked, and apply Yaw and Pitch to their game's camera.
/// </summary>
public abstract class ExtendedViewBase : MonoBehaviour
{
    /// <summary>Local rotation limits: x pitch, y yaw, in degrees.</summary>
    public Vector3 MinimumRotationLocalAngles = new Vector3(-60, -90, 0);
    public Vector3 MaximumRotationLocalAngles = new Vector3(60, 90, 0);

    /// <summary>Limits on the camera's world pitch after the turn.</summary>
    public float MinimumRotationWorldAnglesX = -89;
    public float MaximumRotationWorldAnglesX = 89;

    protected float GazeViewResponsiveness;
    protected float HeadViewSensitivityScale;
    protected float HeadViewSensitivityScaleHeadOnly;
    protected float GazeViewExtensionAngle;
    protected float GazeViewExtensionAngleGazeOnly;

    private Camera _cameraWithExtendedView;
    private Camera _cameraWithoutExtendedView;
    private Quaternion _mainCameraRotation;

    public float Yaw { get; private set; }

    public float Pitch { get; private set; }

    public bool IsEnabled { get; protected set; }

    public bool IsLocked { get; protected set; }

    public bool IsAiming { get; protected set; }

    /// <summary>Set where no game code turns the camera the view sits on: the view turns it as it draws.</summary>
    public bool TurnsCamera;

    /// <summary>A copy of the game camera as turned by the extended view (for projecting gaze and markers).</summary>
    public Camera CameraWithExtendedView => _cameraWithExtendedView != null ? _cameraWithExtendedView : _cameraWithExtendedView = CreateCamera("CameraWithExtendedView");

    /// <summary>A copy of the game camera without the extended view (where the game aims).</summary>
    public Camera CameraWithoutExtendedView => _cameraWithoutExtendedView != null ? _cameraWithoutExtendedView : _cameraWithoutExtendedView = CreateCamera("CameraWithoutExtendedView");

    protected virtual void UpdateTransform()
    {
        IsEnabled = EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.Enabled;
    }

    protected virtual void UpdateSettings()
    {
    }

    protected virtual bool ShouldPauseExtendedViewOnCleanUi() => false;

    private static Camera CreateCamera(string name)
    {
        var camera = new GameObject(name).AddComponent<Camera>();
        camera.enabled = false;
        return camera;
    }

    private void Update()
    {
        UpdateSettings();
        UpdateTransform();

        float targetYaw = 0, targetPitch = 0;
        if (IsEnabled && (IsLocked || ShouldPauseExtendedViewOnCleanUi()))
        {
            return;
        }

        if (IsEnabled)
        {
            var head = TobiiAPI.GetHeadPose();
            if (head.IsValid)
            {
                var angles = head.Rotation.eulerAngles;
                var scale = 1 + HeadViewSensitivityScale;
                targetYaw = Mathf.DeltaAngle(0, angles.y) * scale;
                targetPitch = Mathf.DeltaAngle(0, angles.x) * scale;
            }

            // Gaze in the outer quarter of the screen adds up to GazeViewExtensionAngle in that direction.
            var gaze = TobiiAPI.GetGazePoint();
            if (gaze.IsRecent())
            {
                targetYaw += GazeViewExtensionAngle * EdgeAmount(gaze.Viewport.x);
                targetPitch -= GazeViewExtensionAngle * EdgeAmount(gaze.Viewport.y);
            }
        }

        var t = Time.unscaledDeltaTime * (4 + 16 * GazeViewResponsiveness);
        Yaw = Mathf.Clamp(Mathf.Lerp(Yaw, targetYaw, t), MinimumRotationLocalAngles.y, MaximumRotationLocalAngles.y);
        Pitch = Mathf.Clamp(Mathf.Lerp(Pitch, targetPitch, t), MinimumRotationLocalAngles.x, MaximumRotationLocalAngles.x);
    }

    private static float EdgeAmount(float viewport)
    {
        var offset = viewport - 0.5f;
        return Mathf.Sign(offset) * Mathf.Clamp01((Mathf.Abs(offset) - 0.25f) / 0.25f);
    }

    /// <summary>Turns the transform by Yaw about up (world up when zero) and by Pitch about its own right axis,
    /// scaled by factor, keeping the world pitch within its limits when calculateClampedValues.</summary>
    public void Rotate(Transform target, float factor = 1f, Vector3 up = default, bool calculateClampedValues = true)
    {
        if (target == null) return;
        if (up == Vector3.zero) up = Vector3.up;
        var pitch = Pitch * factor;
        if (calculateClampedValues)
        {
            var worldPitch = Mathf.DeltaAngle(0, target.eulerAngles.x);
            pitch = Mathf.Clamp(worldPitch + pitch, MinimumRotationWorldAnglesX, MaximumRotationWorldAnglesX) - worldPitch;
        }

        target.rotation = Quaternion.AngleAxis(Yaw * factor, up) * target.rotation * Quaternion.Euler(pitch, 0, 0);
    }

    public void Rotate(Camera target, float factor = 1f, Vector3 up = default, bool calculateClampedValues = true) =>
        Rotate(target.transform, factor, up, calculateClampedValues);

    public void UpdateCameraWithExtendedView(Camera camera) => CameraWithExtendedView.CopyFrom(camera);

    public void UpdateCameraWithoutExtendedView(Camera camera) => CameraWithoutExtendedView.CopyFrom(camera);

    /// <summary>Turns the main camera for the length of a game method that projects markers; ResetMainCamera undoes it.</summary>
    public void RotateMainCamera()
    {
        var main = Camera.main;
        if (main == null) return;
        _mainCameraRotation = main.transform.rotation;
        Rotate(main.transform);
    }

    public void ResetMainCamera()
    {
        var main = Camera.main;
        if (main != null) main.transform.rotation = _mainCameraRotation;
    }

    /// <summary>When TurnsCamera, turns the camera by Yaw and Pitch before it draws and puts it back after the frame.</summary>
    protected void TurnCameraForFrame()
    {
        if (!TurnsCamera) return;
        StartCoroutine(ResetCameraLocal(transform.localRotation));
        Rotate(transform);
    }

    protected IEnumerator ResetCameraLocal(Quaternion rotation, Transform target = null)
    {
        yield return new WaitForEndOfFrame();
        (target != null ? target : transform).localRotation = rotation;
    }

    protected IEnumerator ResetCameraWorld(Quaternion rotation, Transform target)
    {
        yield return new WaitForEndOfFrame();
        target.rotation = rotation;
    }

    protected IEnumerator ResetTransformPosition(Transform target, Vector3 position)
    {
        yield return new WaitForEndOfFrame();
        target.position = position;
    }
}
