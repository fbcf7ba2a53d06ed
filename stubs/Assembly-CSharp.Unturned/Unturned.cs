// Stand-in for Unturned's own assembly (Assembly-CSharp, namespace SDG.Unturned): the types the plug-in's Unturned
// file touches.
using UnityEngine;

namespace SDG.Unturned
{
    public enum EPlayerStance { STAND, CROUCH, PRONE, SPRINT, DRIVING, SITTING }

    public static class MainCamera
    {
        public static Camera instance;
    }

    public class Useable : MonoBehaviour
    {
    }

    public class UseableGun : Useable
    {
        public bool isAiming;
        private bool isAttaching;
    }

    public class PlayerEquipment
    {
        public Useable useable;
    }

    public class PlayerLife
    {
        public bool isDead;
    }

    public class PlayerStance
    {
        public EPlayerStance stance;
    }

    public class Player : MonoBehaviour
    {
        public static Player player;
        public PlayerEquipment equipment = new PlayerEquipment();
        public PlayerLife life = new PlayerLife();
        public PlayerStance stance = new PlayerStance();
    }

    public class SleekWindow
    {
        public bool showCursor;
    }

    public static class PlayerUI
    {
        public static SleekWindow window = new SleekWindow();
    }

    public class SleekImage
    {
        public bool isVisible;
    }

    public static class PlayerLifeUI
    {
        public static SleekImage binocularsOverlay = new SleekImage();
    }
}
