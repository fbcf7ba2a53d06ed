using UnityEngine;

namespace EyeTrackingPlugin
{
    /// <summary>
    ///     A ExtendedView that is used for the FirstPerson mode.
    /// </summary>
    public class ExtendedViewFirstPerson : ExtendedView
    {
        private CameraControl _cameraControl;

        /// <summary>
        /// Cached after the first lookup; looked up again while it is null.
        /// </summary>
        private CameraControl CameraControl => _cameraControl != null ?
            _cameraControl :
            _cameraControl = GetComponentInParent<CameraControl>();

        protected override void UpdateTransform()
        {
            // Disabled while paused or when the parent CameraControl is inactive, so the view
            // offset only applies in first person.
            IsEnabled = SettingsManager.GetSettings().ExtendedView.Enabled && !GameManager.Instance.GamePaused &&
                        CameraControl.isActiveAndEnabled;
        }

        private void OnPreCull()
        {
            var cam = GetComponent<Camera>();
            // The un-turned camera is refreshed first, then its yaw is reduced by Yaw before the
            // extended camera is built from it. This happens before culling each frame so
            // rendering uses the turned view while aiming stays put.
            UpdateCameraWithoutExtendedView(cam);
            var eulerAnglesFpCamera = CameraWithoutExtendedView.transform.rotation.eulerAngles;
            eulerAnglesFpCamera.y -= Yaw;
            CameraWithoutExtendedView.transform.rotation = Quaternion.Euler(eulerAnglesFpCamera);
            UpdateCameraWithExtendedView(cam);
        }
    }
}
