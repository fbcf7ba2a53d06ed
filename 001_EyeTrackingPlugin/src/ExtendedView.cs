/*
 * Copies extended-view settings from the plugin's settings manager and adds helpers that orbit a
 * camera transform around a point. Both orbit methods first rotate the camera with the base class
 * Rotate, then use that rotation in GetOrbitPosition to probe or place along its backward axis.
 */
using Tobii.Gaming;
using UnityEngine;

//
// A Unity Extended View class implementation
//
public abstract class ExtendedView : ExtendedViewBase
{
    protected override void UpdateSettings()
    {
        GazeViewResponsiveness = EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.GazeViewResponsiveness;
        HeadViewSensitivityScale = HeadViewSensitivityScaleHeadOnly = EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.HeadViewSensitivityScale;
        // Maps the stored setting linearly to degrees, e.g. 0.5 gives 10 + 0.5 * 20 = 20.
        GazeViewExtensionAngle = GazeViewExtensionAngleGazeOnly = 10 + EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.GazeViewMinimumExtensionAngleDegrees * 20;
        // double-check that Tobii is running
        if (EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.Enabled ||
            EyeTrackingPlugin.SettingsManager.GetSettings().AimAtGaze.Enabled)
            TobiiAPI.GetGazePoint();
    }

    public float OrbitCollisionCheckCalculateDistance(Transform camera, Vector3 point, LayerMask mask, float radius = 1f,
        Vector3 up = default, bool calculateClampedValues = true)
    {
        float distance = Vector3.Distance(camera.position, point);
        if (up == default)
            up = Vector3.up;
        // Saved so the probe rotation below does not change the camera's orientation once the
        // method returns.
        var cameraRotation = camera.rotation;
        Rotate(camera, 1, up, true);
        if (Physics.SphereCast(point, radius, GetOrbitPosition(camera.rotation, distance), out var hit, distance, mask))
        { // cast a sphere around the point to check if there's something there
            // A hit can only shorten the returned distance to the distance between the point and
            // the contact.
            distance = Vector3.Distance(point, hit.point);
        }

        camera.rotation = cameraRotation;
        return distance;
    }

    private Vector3 GetOrbitPosition(Quaternion cameraRotation, float offsetDistance)
    {
        // The offset lies along the rotation's local backward axis, so an identity rotation and
        // distance 5 give (0, 0, -5).
        return cameraRotation * new Vector3(0, 0, -offsetDistance);
    }

    public void OrbitTransformAroundPoint(Transform camera, Vector3 point, float distance = float.MinValue, Vector3 up = default,
        bool calculateClampedValues = true, bool resetAtEndOfFrame = true,
        float verticalScalar = 1f)
    {
        if (up == default)
            up = Vector3.up;
        // Started before Rotate, so the coroutine captures the local rotation from before this
        // frame's rotation.
        if (resetAtEndOfFrame)
            StartCoroutine(ResetCameraLocal(camera.localRotation, camera));
        Rotate(camera, 1, up, calculateClampedValues);
        if (IsEnabled)
        {
            if (resetAtEndOfFrame)
                StartCoroutine(ResetTransformPosition(camera, camera.position));
            // float.MinValue means no distance was given, so the current camera-to-point distance
            // is used.
            if (distance == float.MinValue)
                distance = Vector3.Distance(camera.position, point);
            camera.position = point + GetOrbitPosition(camera.rotation, distance);
        }
    }
}
