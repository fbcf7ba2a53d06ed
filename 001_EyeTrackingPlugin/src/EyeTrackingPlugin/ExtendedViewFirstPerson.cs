using System.Collections.Generic;
using UnityEngine;

namespace EyeTrackingPlugin
{
    /// <summary>
    ///     A ExtendedView that is used for the FirstPerson mode.
    /// </summary>
    public class ExtendedViewFirstPerson : ExtendedView
    {
        private CameraControl _cameraControl;

        /// <summary>The active first-person view, for the patches that project markers and the crosshair.</summary>
        public static ExtendedViewFirstPerson Instance { get; private set; }

        /// <summary>Where the game's aim (the un-turned camera's centre) shows on the turned view.</summary>
        public Vector2 crosshairScreenPosition;

        /// <summary>Canvases that draw through the turned view (the game's reticle).</summary>
        public List<Canvas> Canvases = new List<Canvas>();

        private void Awake()
        {
            Instance = this;
        }

        public void PublicRotate(Transform target)
        {
            Rotate(target, 1f, default(Vector3), true);
        }

        /// <summary>
        /// Cached after the first lookup; looked up again while it is null.
        /// </summary>
        private CameraControl CameraControl => _cameraControl != null ?
            _cameraControl :
            _cameraControl = GetComponentInParent<CameraControl>();

        protected override void UpdateTransform()
        {
            // Disabled while paused or when the parent CameraControl is inactive, so the view
            // offset only applies in first person; the games with neither (shooter, survival,
            // hacking) skip those checks.
            IsEnabled = SettingsManager.GetSettings().ExtendedView.Enabled && !(GameManager.Instance != null && GameManager.Instance.GamePaused) &&
                        (CameraControl == null || CameraControl.isActiveAndEnabled);
        }

        private void OnPreCull()
        {
            var cam = GetComponent<Camera>();
            // The camera is turned by the game's patch, or here where none turns it; the un-turned
            // camera is refreshed from it, then its yaw is reduced by Yaw before the extended
            // camera is built. This happens before culling each frame so rendering uses the
            // turned view while aiming stays put.
            TurnCameraForFrame();
            UpdateCameraWithoutExtendedView(cam);
            var eulerAnglesFpCamera = CameraWithoutExtendedView.transform.rotation.eulerAngles;
            eulerAnglesFpCamera.y -= Yaw;
            CameraWithoutExtendedView.transform.rotation = Quaternion.Euler(eulerAnglesFpCamera);
            UpdateCameraWithExtendedView(cam);
            crosshairScreenPosition = cam.WorldToScreenPoint(
                CameraWithoutExtendedView.transform.position + CameraWithoutExtendedView.transform.forward);
            foreach (var canvas in Canvases)
            {
                canvas.worldCamera = CameraWithExtendedView;
            }
        }
    }
}
