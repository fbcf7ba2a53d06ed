// Stand-in for the Observer game's own assembly (Assembly-CSharp): the types the plug-in's Observer files touch.
using System.Runtime.CompilerServices;
using UnityEngine;

public class Game : MonoBehaviour
{
    public enum GameState { Overworld, Observer, Menu }
    public static Game instance;
    public GameState state;
}

public class PlayerState : MonoBehaviour
{
    public static PlayerState instance;
    public int currentViewType;
    public bool viewTypeChanging;
}

public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;
    public bool leaveFPV;
}

public class VisualEffect : MonoBehaviour
{
    public static VisualEffect instance;
    public Camera observerCamera;
}

/// <summary>Orbits the camera's parent around the player at angleV and angleH.</summary>
public class ObserverController : MonoBehaviour
{
    public static ObserverController instance;
    public static bool observerFreeze;
    public bool disableInput;
    public bool syncToPlayer;
    public float angleV, angleH, minAngleV = -60, maxAngleV = 60;
    public Vector3 camRefPos, pivotOffset, cameraOffset = new Vector3(0, 0, -5), playerOffset;
    public LayerMask hitMask = -1;
    private Vector3 _cameraAdjustPos;
    private float _smoothingTime = 10, _adjustViewPos, _cameraToPlayerDist = 5;

    private float ClampAngle(float angle) => Mathf.Repeat(angle + 180, 360) - 180;
}

/// <summary>Points the flashlight at target.</summary>
public class LookatTarget : MonoBehaviour
{
    private Transform target;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void FollowTarget()
    {
        if (target != null) transform.LookAt(target);
    }
}
