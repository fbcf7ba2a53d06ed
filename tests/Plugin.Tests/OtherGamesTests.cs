using NUnit.Framework;
using PluginHost;
using Realmforge.Client;
using Realmforge.Client.GodsCamera;
using UnityEngine;

namespace EyeTrackingPlugin.Tests
{
    /// <summary>Jobs of the other games the plug-in project holds, each in a scene of that game's stand-in.</summary>
    public class OtherGamesTests : PluginTest
    {
        /// <summary>
        /// The MainCamera tag is what lets Camera.main find this camera.
        /// </summary>
        private static Camera NewCamera(string name, Vector3 position, Quaternion rotation)
        {
            var go = new GameObject(name) { tag = "MainCamera" };
            go.transform.position = position;
            go.transform.rotation = rotation;
            return go.AddComponent<Camera>();
        }

        /// <summary>A copy of the main camera as the frame draws it: after every OnPreCull, before the frame's end.</summary>
        private class Drawn : MonoBehaviour
        {
            public readonly Camera View = new GameObject("Drawn").AddComponent<Camera>();
            /// <summary>
            /// CopyFrom takes the main camera's transform and settings at that moment, so the view
            /// keeps the turn even after the camera is put back.
            /// </summary>
            private void OnGUI() => View.CopyFrom(Camera.main);
        }

        /// <summary>The first-person game: CameraControl on the player, its camera a child, the game manager.</summary>
        private static Player FirstPersonScene()
        {
            var player = new GameObject("Player");
            player.AddComponent<CameraControl>();
            var camera = NewCamera("PlayerCamera", new Vector3(0, 1.7f, 0), Quaternion.identity);
            // The camera is a child of the player, which carries CameraControl.
            camera.transform.parent = player.transform;
            GameManager.Instance = new GameObject("GameManager").AddComponent<GameManager>();
            GameManager.Instance.playerCamera = camera;
            return player.AddComponent<Player>();
        }

        /// <summary>The shooter: the player with its camera on the stage, and a weapon with the player's scripts.</summary>
        private static WeaponScript ShooterWeapon()
        {
            var move = new GameObject("Player").AddComponent<PlayerMoveScript>();
            move.cameraObject = NewCamera("Camera", Vector3.zero, Quaternion.identity).gameObject;
            (StageScript.Instance = new GameObject("Stage").AddComponent<StageScript>()).PlayerMove = move;
            var weapon = move.CurrentWeapon = move.gameObject.AddComponent<WeaponScript>();
            // Private fields are set by hand to wire the weapon to the player's scripts.
            weapon.SetPrivateField("playerMoveScript", move);
            weapon.SetPrivateField("playerLogicScript", move.gameObject.AddComponent<PlayerLogicScript>());
            return weapon;
        }

        [Test]
        public void ExtendedView_turns_the_camera_and_the_crosshair_shows_the_aim()
        {
            FirstPersonScene();
            Start(Program.AllOn());
            Gaze(0.5f, 0.5f, yaw: 20);

            Frames(90);

            // The camera turns 30 degrees right; the crosshair shows the aim, still straight ahead, left of centre.
            Assert.That(Yaw(Camera.main.transform), Is.EqualTo(30).Within(1));
            var expected = Camera.main.WorldToScreenPoint(Camera.main.transform.position + Vector3.forward);
            // Allows 5 pixels of error in the crosshair's horizontal position.
            Assert.That(EyeTrackingPlugin.ExtendedViewFirstPerson.Instance.crosshairScreenPosition.x, Is.EqualTo(expected.x).Within(5));
        }

        [Test]
        public void ExtendedView_is_added_to_the_follow_camera_angles_by_the_transpiled_code()
        {
            PandoraSingleton<CameraManager>.Instance = new GameObject("CameraManager").AddComponent<CameraManager>();
            var follow = new GameObject("FollowCam").AddComponent<CharacterFollowCam>();
            // The game's own yaw of 10; Extended View adds its 30 on top.
            follow.yaw = 10;
            Start(Program.AllOn());
            Gaze(0.5f, 0.5f, yaw: 20, pitch: 10);

            Frames(90);

            Assert.That(Yaw(follow.transform), Is.EqualTo(10 + 30).Within(1));
            // The head pitch of 10 is scaled to 15 like the yaw. DeltaAngle turns the 0..360 Euler
            // angle into a signed one, so 345 would read -15.
            Assert.That(Mathf.DeltaAngle(0, follow.transform.eulerAngles.x), Is.EqualTo(15).Within(1));
        }

        [Test]
        public void FireAtGaze_shoots_toward_the_gaze()
        {
            var player = FirstPersonScene();
            Start(Program.AllOn());
            Gaze(0.9f, 0.5f);
            // A few frames let the plug-in take in the gaze before the shot.
            Frames(5);

            player.Fire(Vector3.forward);

            var expected = Camera.main.ScreenPointToRay(new Vector3(0.9f * Screen.width, 0.5f * Screen.height)).direction;
            Assert.That(Vector3.Angle(player.LastShot, expected), Is.LessThan(0.5f));
        }

        [Test]
        public void FireAtGaze_switched_off_shoots_straight()
        {
            var player = FirstPersonScene();
            var settings = Program.AllOn();
            // Default switches Fire at Gaze off.
            settings.FireAtGaze = default;
            Start(settings);
            Gaze(0.9f, 0.5f);
            Frames(5);

            player.Fire(Vector3.forward);

            // Exact equality: with the feature off the given direction must pass through
            // unchanged.
            Assert.That(player.LastShot, Is.EqualTo(Vector3.forward));
        }

        [Test]
        public void FireAtGaze_of_the_shooter_fires_toward_the_gaze_and_labels_follow_its_view()
        {
            var weapon = ShooterWeapon();
            var move = StageScript.Instance.PlayerMove;
            var attack = move.gameObject.AddComponent<AttackBehaviour>();
            weapon.SetPrivateField("attackBehaviour", attack);
            var label = new GameObject("Label").AddComponent<UIFollowTarget>();
            // Records the view as the frame draws it, because the camera is put back afterwards.
            var drawn = new GameObject("Recorder").AddComponent<Drawn>().View;
            Start(Program.AllOn());
            Gaze(0.9f, 0.5f, yaw: 20);
            Frames(90);

            weapon.Fire(WeaponScript.WeaponAttackType.primary);

            // The frame draws the camera turned by the head (30 degrees) and the gaze at the edge (12); the shot goes
            // toward the gaze on that view.
            Assert.That(Yaw(drawn.transform), Is.EqualTo(42).Within(1));
            var expected = drawn.ScreenPointToRay(new Vector3(0.9f * Screen.width, 0.5f * Screen.height)).direction;
            Assert.That(Vector3.Angle(attack.LastRotation * Vector3.forward, expected), Is.LessThan(0.5f));
            // Labels must follow the turned view camera, not the game's own camera.
            Assert.That(label.gameCamera, Is.SameAs(move.cameraObject.GetComponent<ExtendedViewFirstPerson>().CameraWithExtendedView));
        }

        [Test]
        public void ExtendedView_of_the_survival_game_turns_its_camera()
        {
            var camera = TheForest.Utils.LocalPlayer.MainCam = NewCamera("Camera", Vector3.zero, Quaternion.identity);
            camera.gameObject.AddComponent<SimpleMouseRotator>().cameraRotator = true;
            Start(Program.AllOn());
            Gaze(0.5f, 0.5f, yaw: 20);

            Frames(90);

            Assert.That(Yaw(camera.transform), Is.EqualTo(30).Within(1));
        }

        [Test]
        public void ExtendedView_of_the_hacking_game_places_its_overlay_through_the_view()
        {
            var camera = PluginUtilities.WorldManager.s_worldCamera = NewCamera("Camera", Vector3.zero, Quaternion.identity);
            var overlay = new GameObject("Overlay").AddComponent<PluginUtilities.InternetBastardUI>();
            var drawn = new GameObject("Recorder").AddComponent<Drawn>().View;
            Start(Program.AllOn());
            Gaze(0.5f, 0.5f, yaw: 20);

            Frames(90);

            // The frame draws the camera turned 30 degrees right, and the overlay is placed through that view.
            Assert.That(Yaw(drawn.transform), Is.EqualTo(30).Within(1));
            // The overlay's private camera must be the turned view, or it is placed through the
            // unturned one.
            Assert.That(Private<Camera>(overlay, "m_mainCam"), Is.SameAs(camera.GetComponent<ExtendedViewFirstPerson>().CameraWithExtendedView));
        }

        [Test]
        public void ExtendedView_of_the_PlayerMovement_game_draws_its_crosshair_at_the_aim_in_the_turned_view()
        {
            var camera = NewCamera("Camera", Vector3.zero, Quaternion.identity);
            camera.transform.parent = new GameObject("Player").AddComponent<PlayerMovement>().transform;
            var mira = new GameObject("Crosshair").AddComponent<GUITexture>();
            mira.texture = new Texture2D(1, 1) { name = "Mira" };
            mira.pixelInset = new Rect(0, 0, 20, 20);
            // mira_default keeps the game's texture, so the test can check what the crosshair
            // shows later.
            var touches = new Toques { mira = mira, mira_default = mira.texture };
            (Singleton.Instance = new GameObject("Singleton").AddComponent<Singleton>()).touches = touches;
            Start(Program.AllOn());
            Gaze(0.5f, 0.5f, yaw: 20);

            Frames(90);

            // The game's crosshair is hidden; the plug-in's is drawn where straight ahead shows in the view turned 30 degrees.
            var aim = camera.WorldToScreenPoint(Quaternion.Euler(0, -30, 0) * Vector3.forward);
            Assert.That(mira.texture, Is.Null);
            // The texture is drawn 10 pixels left of the aim, half the 20-pixel inset, so it sits
            // centred on the aim. F0 rounds to whole pixels, e.g. aim x 310.4 gives "x:300".
            Assert.That(StandIn.Drawn, Has.Some.StartsWith($"texture Mira at (x:{aim.x - 10:F0}"));
        }

        [Test]
        public void ExtendedView_of_the_PlayerMovement_game_switched_off_keeps_the_game_crosshair()
        {
            var camera = NewCamera("Camera", Vector3.zero, Quaternion.identity);
            camera.transform.parent = new GameObject("Player").AddComponent<PlayerMovement>().transform;
            var mira = new GameObject("Crosshair").AddComponent<GUITexture>();
            mira.texture = new Texture2D(1, 1) { name = "Mira" };
            var touches = new Toques { mira = mira, mira_default = mira.texture };
            (Singleton.Instance = new GameObject("Singleton").AddComponent<Singleton>()).touches = touches;
            var settings = Program.AllOn();
            settings.ExtendedView = default;
            Start(settings);

            Frames(10);

            // The plug-in draws no crosshair of its own, so the game's stays.
            Assert.That(mira.texture, Is.SameAs(touches.mira_default));
        }

        [Test]
        public void ExtendedView_of_the_look_controller_keeps_the_view_a_forced_look_left()
        {
            var camera = NewCamera("Camera", Vector3.zero, Quaternion.identity);
            var look = camera.gameObject.AddComponent<FPSCameraLookController>();
            look.targetCamera = camera;
            Start(Program.AllOn());
            Frames(10);

            // The game turns the camera to look at something, then hands it back.
            look.forceLook = true;
            // The game turns the camera to 90 degrees while forcing the look. After release the
            // view must stay there rather than snap back.
            camera.transform.rotation = Quaternion.Euler(0, 90, 0);
            Frames(10);
            look.forceLook = false;
            Frames(1);

            Assert.That(Yaw(camera.transform), Is.EqualTo(90).Within(1));
        }

        [Test]
        public void FireAtGaze_of_the_shooter_fires_the_alternate_attack_on_alternate_fire()
        {
            var weapon = ShooterWeapon();
            var move = StageScript.Instance.PlayerMove;
            var primary = move.gameObject.AddComponent<AttackBehaviour>();
            var alternate = move.gameObject.AddComponent<AttackBehaviour>();
            weapon.SetPrivateField("attackBehaviour", primary);
            weapon.SetPrivateField("alternateAttackBehaviour", alternate);
            Start(Program.AllOn());
            Gaze(0.9f, 0.5f);
            Frames(5);

            weapon.Fire(WeaponScript.WeaponAttackType.alternate);

            var view = move.cameraObject.GetComponent<ExtendedViewFirstPerson>().CameraWithExtendedView;
            var expected = view.ScreenPointToRay(new Vector3(0.9f * Screen.width, 0.5f * Screen.height)).direction;
            Assert.That(Vector3.Angle(alternate.LastRotation * Vector3.forward, expected), Is.LessThan(0.5f));
            // A default Quaternion is all zeros, so w of zero means the primary attack never set a
            // rotation.
            Assert.That(primary.LastRotation.w, Is.Zero, "no primary attack");
        }

        [Test]
        public void Aiming_of_the_stealth_game_without_the_player_camera_aims_at_nobody()
        {
            // A cutscene: the aiming runs while no player camera (and so no view) exists.
            var aiming = new GameObject("Player").AddComponent<AssassinationSystemsController>();
            aiming.shadowSystemsController = aiming.gameObject.AddComponent<ShadowSystemsController>();
            var update = typeof(AssassinationSystemsController).GetMethod("UpdateAimedEnemy", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var settings = Program.AllOn();
            Start(settings);
            Frames(5);

            Assert.DoesNotThrow(() => update.Invoke(aiming, null), "aiming at the gaze");
            // Switching Interact at Gaze off takes the straight-ahead aiming path, which must also
            // survive having no camera.
            settings.InteractAtGaze = default;
            Write(settings);
            Frames(5);
            Assert.DoesNotThrow(() => update.Invoke(aiming, null), "aiming straight ahead");
            // With no camera nobody can be aimed at.
            Assert.That(aiming.aimedEnemy, Is.Null);
        }

        [Test]
        public void CleanUi_keeps_TextMeshPro_text_opaque_while_looked_at()
        {
            NewCamera("Camera", Vector3.zero, Quaternion.identity);
            var text = new GameObject("Text").AddComponent<TMPro.TextMeshPro>();
            text.transform.position = new Vector3(0, 0, 10);
            // The text sits 10 units straight ahead of the camera at the origin, 4 wide and 2
            // high.
            text.bounds = new Bounds(Vector3.zero, new Vector3(4, 2, 0));
            text.gameObject.AddComponent<CleanUIForTextMeshPro>();
            Start(Program.AllOn());

            Frames(60);

            Assert.That(text.color.a, Is.EqualTo(1));
        }

        [Test]
        public void RadialMenus_point_the_power_wheel_at_the_gaze()
        {
            var manager = new GameObject("GameManager").AddComponent<GameManager>();
            MonoSingleton<GameManager>.instance = manager;
            manager.uiPowerWheel = new GameObject("PowerWheel").AddComponent<UI_PowerWheel>();
            Start(Program.AllOn());
            Gaze(0.6f, 0.525f);

            Frames(3);

            // 0.1 of the width right of the wheel's centre, in screen heights, times 100.
            var direction = Private<Vector2>(manager.uiPowerWheel, "powerWheelDirection");
            // For example, on a 1920×1080 screen: 0.1 × 1920 / 1080 × 100 ≈ 17.8.
            Assert.That(direction.x, Is.EqualTo(0.1f * Screen.width / Screen.height * 100).Within(0.1));
            Assert.That(direction.y, Is.EqualTo(0).Within(0.1));

            Gaze(0.9f, 0.525f);
            Frames(1);
            // A gaze this far right leaves the wheel direction at zero.
            Assert.That(Private<Vector2>(manager.uiPowerWheel, "powerWheelDirection"), Is.EqualTo(Vector2.zero));
        }

        [Test]
        public void ExtendedView_of_the_power_wheel_game_turns_its_enemy_markers()
        {
            var manager = MonoSingleton<GameManager>.instance = new GameObject("GameManager").AddComponent<GameManager>();
            manager.player = new GameObject("Player");
            manager.player.AddComponent<PlayerController>().cameraController = NewCamera("Camera", Vector3.zero, Quaternion.identity).gameObject;
            var markers = new GameObject("Enemy").AddComponent<EnemyUIElements>();
            var drawn = new GameObject("Recorder").AddComponent<Drawn>().View;
            Start(Program.AllOn());
            Gaze(0.5f, 0.5f, yaw: 20);

            Frames(90);

            // The frame draws the camera turned 30 degrees right, and the markers are placed through that view.
            Assert.That(Yaw(drawn.transform), Is.EqualTo(30).Within(1));
            Assert.That(Vector3.Angle(markers.LastCameraForward, drawn.transform.forward), Is.LessThan(0.5f));
            // After the frame the main camera is turned back, so game code outside drawing sees
            // the unturned camera.
            Assert.That(Yaw(Camera.main.transform), Is.EqualTo(0).Within(0.01), "put back after the frame");
        }

        [Test]
        public void MapNavigation_zooms_out_while_the_key_is_held_then_centres_at_the_gaze()
        {
            var camera = NewCamera("GodsCamera", new Vector3(0, 30, -30), Quaternion.Euler(45, 0, 0));
            // Starts half zoomed. Holding Space zooms fully out; releasing it returns to 0.5
            // centred on the gaze.
            var gods = GlobalsGame.GodsCamera = new GodsCamera { Camera = camera, ZoomPercentage = 0.5f };
            Start(Program.AllOn());
            Gaze(0.7f, 0.4f);
            Frames(2);

            StandIn.SetKey(KeyCode.Space, true);
            Frames(30);
            Assert.That(gods.ZoomPercentage, Is.EqualTo(1));
            StandIn.SetKey(KeyCode.Space, false);
            Frames(120);

            // The expected point is picked on the floors through the same gaze point the plug-in
            // used.
            Picking.PickDungeon(camera.ScreenPointToRay(new Vector3(0.7f * Screen.width, 0.4f * Screen.height)), Picking.PickMode.Floors, out var ground);
            Assert.That(Vector3.Distance(gods.LookAtPosition.ToVector3(0), ground), Is.LessThan(0.5f));
            Assert.That(gods.ZoomPercentage, Is.EqualTo(0.5f).Within(0.01));
        }

        [Test]
        public void GazeAware_character_looks_back_while_looked_at_then_lets_go()
        {
            AssetManager.MainCamera = NewCamera("Camera", Vector3.zero, Quaternion.identity);
            var mother = new GameObject("Mother").AddComponent<BoxCollider>();
            mother.transform.position = new Vector3(0, 0, 5);
            var look = mother.gameObject.AddComponent<MotherHeadLook>();
            Start(Program.AllOn());

            Frames(2);
            Assert.That(look.target, Is.SameAs(AssetManager.MainCamera.transform));
            Assert.That(look.HeadWeight, Is.EqualTo(1));

            Gaze(0.1f, 0.1f);
            // 6 × 60 + 2 = 362 frames with the gaze away from the character before it lets go.
            Frames(6 * 60 + 2);
            Assert.That(look.target, Is.Null);
            Assert.That(look.HeadWeight, Is.EqualTo(0));
        }
    }
}
