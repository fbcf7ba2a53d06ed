// Host example: the stand-in scene of the third-person adventure game (NGUI): the orbit camera behind the player,
// the game's GUI singletons, a HUD panel, two interactables and the flashlight.
using UnityEngine;

namespace PluginHost
{
    public class AdventureScene
    {
        public GameCamera Camera;
        public GameGUI Gui;
        public UIPanel Hud;
        public Interactable Door;
        public Interactable Chest;
        public LookAtTarget Flashlight;

        public static AdventureScene Create()
        {
            var scene = new AdventureScene();

            var player = new GameObject("Player").AddComponent<PlayerController>();
            PlayerController.Instance = player;

            var camera = new GameObject("GameCamera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 2, -6);
            camera.AddComponent<Camera>();
            scene.Camera = GameCamera.Instance = camera.AddComponent<GameCamera>();

            var gui = new GameObject("GUI");
            scene.Gui = GameGUI.Instance = gui.AddComponent<GameGUI>();
            MenuGUI.Instance = gui.AddComponent<MenuGUI>();
            NormalGameState.Instance = gui.AddComponent<NormalGameState>();
            InputManager.Instance = gui.AddComponent<InputManager>();
            scene.Hud = new GameObject("HUD").AddComponent<UIPanel>();

            scene.Door = AddInteractable("Door", new Vector3(0, 2, 10));
            scene.Chest = AddInteractable("Chest", new Vector3(8, 2, 10));

            var wall = new GameObject("Wall").AddComponent<BoxCollider>();
            wall.transform.position = new Vector3(0, 2, 20);
            wall.size = new Vector3(100, 20, 1);

            var flashlight = player.gameObject.AddComponent<LookAtTarget>();
            flashlight.flashlightTarget = new GameObject("FlashlightTarget").transform;
            flashlight.flashlightTarget.position = new Vector3(0, 2, 19.5f);
            scene.Flashlight = flashlight;
            return scene;
        }

        private static Interactable AddInteractable(string name, Vector3 position)
        {
            var box = new GameObject(name).AddComponent<BoxCollider>();
            box.transform.position = position;
            box.size = new Vector3(2, 2, 2);
            var interactable = box.gameObject.AddComponent<Interactable>();
            GameGUI.SceneInteractables.Add(interactable);
            return interactable;
        }
    }
}
