/*
 * Adjusts this view-model camera's rotation just before it culls each frame, scaled by the ratio
 * of its field of view to the main camera's. UpdateTransform sets the flags and angle limit that
 * the base class uses.
 */
using EyeTrackingPlugin;
using SDG.Unturned;
using UnityEngine;

public class ExtendedViewModelCamera : ExtendedView
{
    private Camera _viewModelCamera;

    private Camera Camera => MainCamera.instance;

    private Camera ViewModelCamera => _viewModelCamera != null ? _viewModelCamera : _viewModelCamera = GetComponent<Camera>();

    private UseableGun Gun => Player.player?.equipment?.useable as UseableGun;

    private bool IsAttaching => EyeTrackingPlugin.Utils.GetPrivateField<bool>(Gun, "isAttaching");

    protected override void UpdateTransform()
    {
        // Off while the cursor, binoculars overlay or death applies, or while a gun attachment is
        // in progress.
        IsEnabled = SettingsManager.GetSettings().ExtendedView.Enabled && !PlayerUI.window.showCursor && !PlayerLifeUI.binocularsOverlay.isVisible && !Player.player.life.isDead && !(Gun != null && IsAttaching);
        IsAiming = Gun != null && Gun.isAiming;

        // While driving or sitting the x limit is 0; otherwise it is 90.
        if (Player.player.stance.stance == EPlayerStance.DRIVING || Player.player.stance.stance == EPlayerStance.SITTING)
        {
            MaximumRotationLocalAngles.x = 0;
            return;
        }

        MaximumRotationLocalAngles.x = 90;
    }

    private void OnPreCull()
    {
        // Saved before Rotate changes it, so ResetCameraWorld gets the pre-rotation value.
        var rotation = transform.rotation;

        // For example, 60 / 90 gives a factor of about 0.67.
        var viewModelFactor = ViewModelCamera.fieldOfView / Camera.fieldOfView;
        Rotate(transform, viewModelFactor, default(Vector3), true);

        StartCoroutine(ResetCameraWorld(rotation, transform));
    }
}
