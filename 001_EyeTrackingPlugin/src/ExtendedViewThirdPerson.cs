/*
 * Feeds the third-person extended-view camera its per-frame state. The update copies the enabled
 * setting and locks gaze rotation while a dialogue is paused or looping, the cursor is visible,
 * the inventory is open, or either radial menu forbids camera rotation. It also raises
 * LimitVerticalRotation for one player movement state, which the camera LateUpdate patch reads to
 * clamp pitch. The camera is turned just before culling, and extended view pauses over a visible
 * subtitle when the gaze is low on screen.
 */
using EyeTrackingPlugin;
using UnityEngine;
using UnityEngine.UI;

public class ExtendedViewThirdPerson : ExtendedView {
    private GameCamera _gameCamera;
    private GuiRadialClickMenu _guiRadial;
    private GuiRadialBalanceClickMenu _guiRadialBalance;

    public bool LimitVerticalRotation {
        get;
        private set;
    }

    /// <summary>
    /// Each lookup caches its result. While the cache is null, the lookup (GetComponent, or a
    /// scene-wide FindObjectOfType) runs again on every access, so a menu absent from the scene is
    /// searched for on each update.
    /// </summary>
    private GameCamera GameCamera {
        get {
            if (_gameCamera != null) {
                return _gameCamera;
            }

            return _gameCamera = GetComponent<GameCamera>();
        }
    }

    private GuiRadialClickMenu GuiRadialClickMenu {
        get {
            if (_guiRadial != null) {
                return _guiRadial;
            }

            return _guiRadial = FindObjectOfType<GuiRadialClickMenu>();
        }
    }

    private GuiRadialBalanceClickMenu GuiRadialBalanceClickMenu {
        get {
            if (_guiRadialBalance != null) {
                return _guiRadialBalance;
            }

            return _guiRadialBalance = FindObjectOfType<GuiRadialBalanceClickMenu>();
        }
    }

    protected override void UpdateTransform() {
        IsEnabled = EyeTrackingPlugin.SettingsManager.GetSettings().ExtendedView.Enabled;
        IsLocked = DialogueGui.Instance != null && DialogueGui.Instance.Paused
                   || DialogueGui.Instance != null && DialogueGui.Instance.LoopState
                   || Cursor.visible
                   || InventoryGUI.Instance != null && InventoryGUI.Instance.Status != InventoryGUI.InventoryStatus.OFF
                   || GuiRadialClickMenu != null && !GuiRadialClickMenu.AllowCameraRotation
                   || GuiRadialBalanceClickMenu != null && !GuiRadialBalanceClickMenu.AllowCameraRotation;

        LimitVerticalRotation = false;

        if (PlayerController.Instance != null) {
            // The player's private movement field is read by name; the limit applies only while
            // IgnoreGround is set and DontUpdate is not.
            var movement = PlayerController.Instance.GetPrivateField<Movement>("_movement");
            if (movement != null && movement.IgnoreGround && !movement.DontUpdate) {
                LimitVerticalRotation = true;
            }
        }
    }

    private void OnPreCull() {
        TurnCameraForFrame();
    }

    protected override bool ShouldPauseExtendedViewOnCleanUi() {
        if (DialogueGui.Instance == null) {
            return false;
        }

        if (DialogueGui.Instance.SubtitleAnchor == null) {
            return false;
        }

        var gp = Tobii.Gaming.TobiiAPI.GetGazePoint();

        if (!gp.IsRecent()) {
            return false;
        }

        foreach (var label in DialogueGui.Instance.SubtitleAnchor.GetComponentsInChildren<UILabel>()) {
            if (label.isActiveAndEnabled && label.isVisible) {
                // Only the first active, visible subtitle label is checked. Viewport y runs from 0
                // at the bottom to 1 at the top, so a y below 0.2 means the gaze is in the lowest
                // fifth of the view.
                return gp.Viewport.y < 0.2f;
            }
        }

        return false;
    }
}
