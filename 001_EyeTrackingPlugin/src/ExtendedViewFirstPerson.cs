using UnityEngine;

public class ExtendedViewFirstPerson : ExtendedView
{
    private PlayerMovement _player;
    private Texture _crosshairTexture;
    private Vector2 _crosshairScreenPosition;

    private PlayerMovement Player
    {
        // Unity's overloaded null check also catches a destroyed component, so the parent lookup
        // is redone then.
        get => _player != null ? _player : (_player = GetComponentInParent<PlayerMovement>());
    }

    private Toques Touches { get => Singleton.Instance.GetTouches(); }

    protected override void UpdateTransform()
    {
        // Extended view runs only when the setting is on and actual_state is 0.
        IsEnabled = EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.Enabled && Player.actual_state == 0;
        if (Touches?.mira != null) // if the crosshair exists
        {
            _crosshairTexture = Touches.mira.texture != null ? Touches.mira.texture : Touches.mira_default; // get current (or default) crosshair texture
            Touches.mira.texture = IsEnabled ? null : _crosshairTexture; // hide it only while the view draws its own
        }
    }

    protected void OnPreCull()
    {
        // Captured before the view is turned, so this point marks where the aim really points.
        var position = transform.position + transform.forward; // get the point where the player cannot see to render the crosshair
        var rotation = transform.localRotation;
        UpdateCameraWithoutExtendedView(GetComponent<Camera>());
        Rotate(transform, 1, Vector3.zero, true);
        UpdateCameraWithExtendedView(GetComponent<Camera>());
        // Projected through the turned camera, this gives the crosshair's on-screen spot.
        _crosshairScreenPosition = GetComponent<Camera>().WorldToScreenPoint(position);
        StartCoroutine(ResetCameraLocal(rotation));
    }

    private void OnGUI()
    {
        if (IsEnabled)
            GUI.DrawTexture(new Rect(_crosshairScreenPosition.x - Touches.mira.pixelInset.width / 2,
                Screen.height - _crosshairScreenPosition.y - Touches.mira.pixelInset.height / 2, Touches.mira.pixelInset.width,
                Touches.mira.pixelInset.height), _crosshairTexture); // render the crosshair
    }
}
