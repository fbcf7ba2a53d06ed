// Stand-in for the games' own assemblies (Assembly-CSharp), continued: the first-person, strategy, crafting and
// other games the plug-in patches. Only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

// ---- Shooter (StageScript) --------------------------------------------------------------------------------------

public enum Teams { Player, Enemy }

public static class GameGlobals
{
    public static int LayerLevel = 0;
}

public static class GameStats
{
    public static void AddWeaponShot(int id, float mana) { }
}

public class StateEffect
{
    public StateEffect(object effect, float chance) { }
}

public class AttackBehaviour : MonoBehaviour
{
    /// <summary>The rotation of the last attack.</summary>
    public Quaternion LastRotation;

    public void Attack(GameObject hitbox, Teams team, Vector3 position, Quaternion rotation, float damage, StateEffect effect) =>
        LastRotation = rotation;
}

public class PlayerLogicScript : MonoBehaviour
{
    public float DamageBoost = 1;
    public float CategoryDamageBoost(int category) => 1;
    public void UseAmmo(int category, float mana, bool alternate) { }
}

public class PlayerMoveScript : MonoBehaviour
{
    public GameObject cameraObject;
    public GameObject hitbox;
    public WeaponScript CurrentWeapon;
    public bool AutoAim;
    public void WeaponFired(WeaponScript weapon) { }
}

public class StageScript : MonoBehaviour
{
    public static StageScript Instance;
    public PlayerMoveScript PlayerMove;
}

public class WeaponScript : MonoBehaviour
{
    public enum WeaponAttackType { primary, alternate }
    public enum WeaponStates { idle, firing }
    public int Id;
    public int weaponCategory;
    public GameObject AttackTransform;
    public object Effect;
    public object AlternateEffect;
    public float EffectChance;
    public float AlternateEffectChance;
    public float ManaUsage;
    public float AlternateManaUsage;
    public event Action OnFire;
    private WeaponStates weaponState;
    private WeaponAttackType lastShotType;
    private float lastShot;
    private int totalShots;
    private AttackBehaviour attackBehaviour;
    private AttackBehaviour alternateAttackBehaviour;
    private PlayerMoveScript playerMoveScript;
    private PlayerLogicScript playerLogicScript;

    public void AutoAim(AttackBehaviour attack, Vector3 position, ref Vector3 target, ref Quaternion rotation) { }

    /// <summary>Fires straight ahead of the camera.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Fire(WeaponAttackType attackIndex)
    {
        attackBehaviour.Attack(playerMoveScript.hitbox, Teams.Player, transform.position, Camera.main.transform.rotation, 1, null);
    }
}

public class UIFollowTarget : MonoBehaviour
{
    public Camera gameCamera;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

// ---- First-person games ---------------------------------------------------------------------------------------

/// <summary>Turns its camera by inputVelocity times rotationSpeed.</summary>
public class CameraControl : MonoBehaviour
{
    public float rotationSpeed = 1;
    private Vector3 inputVelocity;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void MoveCamera()
    {
        transform.rotation = transform.rotation * Quaternion.Euler(-inputVelocity.y * rotationSpeed, inputVelocity.x * rotationSpeed, 0);
        inputVelocity = Vector3.zero;
    }

    private void Update() => MoveCamera();
}

/// <summary>Shoots along direction.</summary>
public class Player : MonoBehaviour
{
    public Vector3 LastShot;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Fire(Vector3 direction) => LastShot = direction;
}

public class FPSCameraLookController : MonoBehaviour
{
    public bool forceLook;
    public Camera targetCamera;
    public float minAngleH = -180, maxAngleH = 180, minAngleV = -80, maxAngleV = 80;
    private bool forceLooking;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

public class MarkerPanel : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

public class ElectricArc : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void LateUpdate() { }
}

public static class PlayerInput
{
    public static Vector2 ProcessMovementInput() => Vector2.zero;
}

public class VirtualGamepad : MonoBehaviour
{
    public Vector3 movementInput;
    private bool readPlayerInput;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update() { }
}

public class PlayerMovement : MonoBehaviour
{
    public int actual_state;
}

public class GUITexture : Behaviour
{
    public Texture texture;
    public Rect pixelInset;
}

public class Toques
{
    public GUITexture mira;
    public Texture mira_default;
}

public class Singleton : MonoBehaviour
{
    public static Singleton Instance;
    public Toques touches;
    public Toques GetTouches() => touches;
}

public class CrossImage : MonoBehaviour
{
    public enum HandType { Normal, Grab }
    private Dictionary<HandType, Texture> handImages = new Dictionary<HandType, Texture>();
    private HandType currentCursor;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DrawCursor() { }
}

public class PlayerControl : MonoBehaviour
{
}

public class Letter : MonoBehaviour
{
    public static Letter Instance;
    public bool isActive;
}

public static class Diary
{
    public static bool active;
}

public class Dialog : MonoBehaviour
{
    private static GameObject warning;
}

public class ScreenManager : MonoBehaviour
{
    public static ScreenManager GetManager;
    public bool SomethingActive;
}

public static class QHelpers
{
    public static bool MenuScene;
}

// ---- Head look --------------------------------------------------------------------------------------------------

public static class AssetManager
{
    public static Camera MainCamera;
}

/// <summary>Turns the character's head toward target with weight HeadWeight.</summary>
public class MotherHeadLook : MonoBehaviour
{
    public Transform target;
    public float HeadWeight;
    public void FadeHeadWeightTo(float weight) => HeadWeight = weight;
}

// ---- Power-wheel stealth game -----------------------------------------------------------------------------------

public class UI_PowerWheel : MonoBehaviour
{
    private Vector2 powerWheelDirection;
}

public class EnemyUIElements : MonoBehaviour
{
    /// <summary>The main camera's forward while the markers were placed.</summary>
    public Vector3 LastCameraForward;

    private void Update() => UpdateUI();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateUI() => LastCameraForward = Camera.main.transform.forward;
}

public class ObjectiveUI : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateInterfacePos() { }
}

public class CommunicationSignal : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void updateSignalQuadPos() { }
}

public class EnemyController : MonoBehaviour
{
    public Transform boneChest;
}

public class ShadowSystemsController : MonoBehaviour
{
    public float markDistance = 30;
}

public class AssassinationSystemsController : MonoBehaviour
{
    public ShadowSystemsController shadowSystemsController;
    public EnemyController aimedEnemy;
    private float markAngle = 30;

    public List<Transform> GetEnemiesInDistance(Vector3 position, float distance) =>
        new List<Transform>(Array.ConvertAll(FindObjectsOfType<EnemyController>(), e => e.transform));

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateAimedEnemy() { }
}

public static class Constants
{
    public enum COL_LAYER_MASKS { OBJECTS_AND_ENEMIES }
}

public static class LDK
{
    public static int GetCollisionLayerMask(Constants.COL_LAYER_MASKS mask) => -1;
}

// ---- Transpiled camera, Pandora game ----------------------------------------------------------------------------

/// <summary>Looks at yaw and pitch plus the camera stick ("cam_x", "cam_y") times its speed.</summary>
public class CharacterFollowCam : MonoBehaviour
{
    public float yaw, pitch;
    private readonly CameraInput input = new CameraInput();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        var x = yaw + input.GetAxis("cam_x", 0) * 2f;
        var y = pitch + -input.GetAxis("cam_y", 0) * 2f;
        transform.rotation = Quaternion.Euler(y, x, 0);
    }
}

public class CameraInput
{
    public float GetAxis(string name, int player) => 0;
}

public interface ICheapState
{
    void FixedUpdate();
}

public class Moving : ICheapState
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    void ICheapState.FixedUpdate() { }
}

public class CameraManager : MonoBehaviour
{
}

public class MissionManager : MonoBehaviour
{
    public CameraManager CamManager;
}

// ---- Survival game (TheForest) ----------------------------------------------------------------------------------

public static class PlayerPreferences
{
    public static float MouseSmoothing;
}

public class SimpleMouseRotator : MonoBehaviour
{
    public bool fixCameraRotation;
    public Vector2 followAngles;
    public float dampingTime;
    public float dampingOverride;
    public bool stopInput;
    public bool cameraRotator;
    public bool useRigidbody;
    public Rigidbody rb;
    public Quaternion originalRotation = Quaternion.identity;
    private Vector3 followVelocity;

    private void Update() => UpdateCameraRotation(followAngles);

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateCameraRotation(Vector2 modAngles) { }
}

namespace TheForest.Utils
{
    public static class LocalPlayer
    {
        public static Camera MainCam;
        public static Transform MainCamTr;
    }
}

namespace TheForest.Buildings.World
{
    public class LastBuiltLocation : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LateUpdate() { }
    }
}

namespace TheForest.UI.Multiplayer
{
    public class PlayerName : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LateUpdate() { }
    }
}

// ---- Dungeon strategy game (Realmforge) -------------------------------------------------------------------------

namespace Realmforge.Client
{
    public static class GlobalsGame
    {
        public static GodsCamera.GodsCamera GodsCamera;
    }

    public static class CameraInputMode
    {
        public static bool BlockScroll;
    }

    public static class CinematicManagerClient
    {
        public static bool IsCinematicModeEnabled() => false;
    }

    public static class Picking
    {
        public enum PickMode { Floors }

        /// <summary>Picks the floor: the plane y = 0.</summary>
        public static bool PickDungeon(Ray ray, PickMode mode, out Vector3 position)
        {
            position = Vector3.zero;
            if (ray.direction.y >= 0) return false;
            position = ray.GetPoint(-ray.origin.y / ray.direction.y);
            return true;
        }
    }
}

namespace Realmforge.Client.GodsCamera
{
    public class CamSettings
    {
        public float DistNear = 10;
        public float DistFar = 50;
        public float ClipFarNear = 100;
        public float ClipFarFar = 500;
    }

    public struct LookAtPosition
    {
        public float X, Z;
        public Vector3 ToVector3(float y) => new Vector3(X, y, Z);
    }

    /// <summary>Looks down at LookAtPosition from a distance between DistNear and DistFar by ZoomPercentage.</summary>
    public class GodsCamera
    {
        private CamSettings settingsCurrent = new CamSettings();
        public Camera Camera;
        public float ZoomPercentage;
        public LookAtPosition LookAtPosition;

        public void MoveCameraTo(Vector3 position)
        {
            LookAtPosition = new LookAtPosition { X = position.x, Z = position.z };
        }
    }
}

// ---- Crafting game (Beam) ---------------------------------------------------------------------------------------

namespace Beam
{
    public interface IInput
    {
        bool GetButton(int button);
        bool GetButtonDown(int button);
    }

    public interface IStatistics
    {
        bool KnockedOut { get; }
    }

    public interface IPlayerUI
    {
        void Refresh(RefreshUIMode mode);
    }

    public enum RefreshUIMode { MinimapOnly }

    public interface IPlayer
    {
        IStatistics Statistics { get; }
        IInput Input { get; }
        IPlayerUI PlayerUI { get; }
    }
}

namespace Beam.Crafting
{
    public class CraftingData
    {
    }

    public class CraftingCombination
    {
        public string Name;
    }

    public class Crafter
    {
        public void ReplicatedCraft(CraftingCombination combination) { }
    }
}

namespace Beam.UI
{
    public class Image
    {
        public bool Enabled { get; set; }
    }

    public class UQuickCrafterRadialMenuViewAdapter
    {
        public Image SelectorImage = new Image();
    }

    public class QuickCrafterRadialMenuPresenter : MonoBehaviour
    {
        public string PreviousComboName;
        private UQuickCrafterRadialMenuViewAdapter View { get; set; }
        public void UpdateSelector() { }
        public void SelectCurrentElement() { }
    }

    public class QuickCrafterMenuPresenter : MonoBehaviour
    {
        public bool CanOpen;
        private bool _open;
        private bool _time;
        private float _timer;
        private Beam.IPlayer _player;
        private QuickCrafterRadialMenuPresenter _radialPresenter;
        public void Show() => _open = true;
        public void Hide() => _open = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Update() { }
    }
}

// ---- Metroidvania map (namespace Game) --------------------------------------------------------------------------

namespace Game
{
    public class GameMapTeleporter
    {
        public bool Activated;
        public Vector2 WorldMapIconPosition;
        public Vector2 AreaMapIconPosition;
    }

    public class GameMapTeleporters : MonoBehaviour
    {
        public List<GameMapTeleporter> Teleporters = new List<GameMapTeleporter>();
        public int Selection = -1;
        private void ChangeSelection(int index) => Selection = index;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdvanceWorldMap() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdvanceAreaMap() { }
    }

    public class GameMapTransitionManager : MonoBehaviour
    {
        public static GameMapTransitionManager Instance;
        public bool InWorldMapMode;
        public bool InAreaMapMode;
    }
}

namespace Game.UI.Cameras.System
{
    public static class GUICamera
    {
        public static Camera Camera;
        public static Vector3 ScreenToWorldPoint(Vector3 p) => Camera.ScreenToWorldPoint(p);
    }
}

// ---- Hacking game (PluginUtilities) -----------------------------------------------------------------------------

namespace PluginUtilities
{
    public static class WorldManager
    {
        public static Camera s_worldCamera;
    }

    public class InternetBastardUI : MonoBehaviour
    {
        private Camera m_mainCam;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LateUpdate() { }
    }

    public class TMCReticleScreen : MonoBehaviour
    {
        private Canvas m_reticleCanvasInstance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateScreenDerived() { }
    }
}
