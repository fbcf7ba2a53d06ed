// Stand-in for the games' own assemblies (Assembly-CSharp) whose methods the plug-in patches, one type per name
// across the games (types two games share a name for carry both games' members). Only the members the plug-in calls;
// the patched methods do what the patches rely on, enough for a host to stand up a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

// ---- Shared by several games ----------------------------------------------------------------------------------

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;
}

public class PandoraSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance;
}

/// <summary>The game manager of three games: paused flag and player camera, and the power-wheel game's player.</summary>
public class GameManager : MonoSingleton<GameManager>
{
    public static GameManager Instance;
    public bool GamePaused;
    public Camera playerCamera;
    public GameObject player;
    public UI_PowerWheel uiPowerWheel;
}

/// <summary>The player controller of three games.</summary>
public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance;
    public static PlayerController instance;
    public GameObject cameraController;
    public bool leaveFPV;
    public bool NoInteraction;
    public bool NoMovement;
    public bool RightClickDown;
    private Movement _movement;
    private GuiRadialClickMenu _guiRadial;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateMovement() { }
}

/// <summary>The inventory of two games.</summary>
public class InventoryGUI : MonoBehaviour
{
    public enum InventoryStatus { OFF, ON }
    public static InventoryGUI Instance;
    public static bool inventoryActive;
    public InventoryStatus Status;
}

// ---- Third-person adventure (NGUI) ------------------------------------------------------------------------------

/// <summary>Orbits the player at angleV (up) and angleH (right) degrees.</summary>
public class GameCamera : MonoBehaviour
{
    public static GameCamera Instance;
    private float angleV;
    private float angleH;
    public Camera Camera => GetComponent<Camera>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdate()
    {
        transform.rotation = Quaternion.Euler(-angleV, angleH, 0);
    }
}

public class Movement
{
    public bool IgnoreGround;
    public bool DontUpdate;
}

public class Interaction
{
    public enum ActionPosition { None = -1, Top, Right, Bottom, Left }
    public void Do() { }
}

public class Interactable : MonoBehaviour
{
    public bool Disabled;
    public bool VisibleAndInRange = true;
    public bool InInteractionRange = true;
    public bool ActionIsDecision;
    public List<Interaction> Interactions = new List<Interaction>();
    public Vector3 HandlePosition => transform.position;

    /// <summary>How often the game focused this object.</summary>
    public int FocusCount;

    public void UpdateVisibility() { }
    public void Focus() => FocusCount++;
}

public class GameGUI : MonoBehaviour
{
    public enum TargetModes { MOUSE, SCREEN_CENTER }
    public static GameGUI Instance;
    public static List<Interactable> SceneInteractables = new List<Interactable>();
    public static int InteractionLayerMask = -1;
    public TargetModes TargetMode = TargetModes.SCREEN_CENTER;
    public bool PauseOnActionSeleciton;
    public bool FreeCursor;
    public float TimeSinceLastClick = 1;
    public float DeltaTimeReal => Time.unscaledDeltaTime;
    private Interactable Target;
    private Vector2 ScreenTarget { get; set; }
    private bool CursorPosUpdated { get; set; }
    private float _timeScaleVel;
    private float _targetTimeScale = 1;
    private float _fixedDeltaTime = 0.02f;
    private List<Interactable> _checkHitInteractables = new List<Interactable>();
    private GameObject _debugCurrentCollider;

    public static Rect ObjectToScreenRect(Interactable target) => new Rect(0, 0, 10, 10);
    public void RegisterClick() => TimeSinceLastClick = 0;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }

    private void UpdateDevControls() { }

    private float GroundDistanceToCam(Vector3 position) => Vector3.Distance(Camera.main.transform.position, position);
}

public class MenuGUI : MonoBehaviour
{
    public static MenuGUI Instance;
    public bool MenuIsActive;
    public bool IsBusy;
}

public class NormalGameState : MonoBehaviour
{
    public static NormalGameState Instance;
    public bool HasControl = true;
    public bool Available = true;
    public object Controller;
    public void SetController(object controller) => Controller = controller;
}

public class InputManager : MonoBehaviour
{
    public static InputManager Instance;
    public bool IsController;
}

public static class cInput
{
    public static bool GetButtonUp(string name) => false;
}

public class JournalHandler : MonoBehaviour
{
    public static JournalHandler Instance;
}

public class GameMenuHandler : MonoBehaviour
{
    public static GameMenuHandler Instance;
    public bool IsActive;
}

public class DialogueGui : MonoBehaviour
{
    public static DialogueGui Instance;
    public bool Paused;
    public bool LoopState;
    public GameObject SubtitleAnchor;
}

public class GuiOnHover : MonoBehaviour
{
    public void On() { }
    public void Off() { }
}

public class GuiRadialAction : MonoBehaviour
{
}

public interface IPopupCursorControl
{
    bool ShowPopup { get; }
    Sprite OverridingSprite { get; }
}

/// <summary>The radial action menu.</summary>
public class GuiRadialClickMenu : MonoBehaviour
{
    public UIWidget GuiWedge;
    public GameObject GuiRect;
    public GuiRadialAction[] GuiActions = new GuiRadialAction[4];
    public bool Expanded;
    public bool AllowCameraRotation = true;
    private bool _collapsed = true;
    private bool _visible;
    private bool _isBusy;
    private Vector3 _selectionVector;
    private float _selectionRot;
    private float _selectionMagnitude;
    private float _selectionMagnitudeThreshold = 0.5f;
    private GuiRadialAction _prevAction;
    private Interaction _chosenInteraction;

    public IEnumerator Collapse() { _collapsed = true; Expanded = false; yield break; }
    private IEnumerator Expand() { _collapsed = false; Expanded = true; yield break; }
    private float RotForVector(Vector3 v) => Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;

    private Interaction.ActionPosition CurrentInteractionPosition() =>
        _selectionMagnitude < _selectionMagnitudeThreshold ? Interaction.ActionPosition.None
            : (Interaction.ActionPosition)(((int)Mathf.Repeat(90 - _selectionRot + 45, 360) / 90) % 4);

    private Interaction CurrentInteraction() => null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

/// <summary>The radial menu of the balance puzzle: lights one action sprite per chosen action.</summary>
public class GuiRadialBalanceClickMenu : MonoBehaviour
{
    public UIWidget GuiWedge;
    public GameObject GuiRect;
    public GuiRadialAction[] GuiActions = new GuiRadialAction[4];
    public UISprite[] GuiActionSprites = new UISprite[0];
    public List<string> ActionAudioEvents = new List<string>();
    public bool Expanded;
    public bool AllowCameraRotation = true;
    private bool _collapsed = true;
    private bool _visible;
    private bool _isBusy;
    private Vector3 _selectionVector;
    private float _selectionRot;
    private float _selectionMagnitude;
    private float _selectionMagnitudeThreshold = 0.5f;
    private float _previousIntensity;
    private GuiRadialAction _prevAction;
    private Interaction _chosenInteraction;
    private List<Interaction> _interactions = new List<Interaction>();
    private Bloom _cameraBloom;

    public IEnumerator Collapse(bool done) { _collapsed = true; Expanded = false; yield break; }
    private IEnumerator Expand() { _collapsed = false; Expanded = true; yield break; }
    private float RotForVector(Vector3 v) => Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
    private Interaction.ActionPosition CurrentInteractionPosition() => Interaction.ActionPosition.None;
    private Interaction CurrentInteraction() => null;
    private void PlayAllTweens(GameObject target, bool forward, bool reset) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

public class Bloom : MonoBehaviour
{
    public float bloomIntensity;
}

public class GuiPopupCursor2 : MonoBehaviour
{
    public static GuiPopupCursor2 Instance;
    public UISprite GuiMarkerSprite;
    public GameObject GuiMarker;
    public UILabel GuiName;
    public GameObject DecisionIcon;
    public GameObject GuiRect;
    public Sprite NoInteractionSprite;
    public Sprite OffscreenSprite;
    public Sprite InteractionSprite;
    public Sprite DistanceSprite;
    public bool IsOnScreen { get; private set; } = true;
    private Interactable Target { get; set; }
    private IPopupCursorControl Controller { get; set; }
    private Vector2 _markerTarget;
    private bool _markerTransitioning;
    private float _alphaVel;
    private Interactable _prevTarget;

    private Sprite SpriteForTarget(Interactable target) => InteractionSprite;
    private void PulseMarker() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdate() { }
}

/// <summary>The adventure's flashlight: points flashlightTarget where the player looks.</summary>
public class LookAtTarget : MonoBehaviour
{
    public Transform flashlightTarget;
    private float maxDistance = 100;
    private LayerMask lookAtMask = -1;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

namespace Fabric
{
    public enum EventAction { PlaySound }

    public class EventManager
    {
        public static EventManager Instance = new EventManager();
        public void PostEvent(string name, EventAction action) { }
    }
}

public static class ScreenPositionExtensions
{
    /// <summary>The screen position in the GUI's pixel units.</summary>
    public static Vector2 RealScreenPosition(this Vector3 position) => new Vector2(position.x, position.y);

    public static Vector2 Floor(this Vector2 v) => new Vector2(Mathf.RoundToInt(v.x - 0.5f), Mathf.RoundToInt(v.y - 0.5f));
}
