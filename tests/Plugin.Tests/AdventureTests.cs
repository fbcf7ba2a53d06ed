using NUnit.Framework;
using PluginHost;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using UnityEngine;

namespace EyeTrackingPlugin.Tests
{
    /// <summary>The third-person adventure of the host example.</summary>
    public class AdventureTests : PluginTest
    {
        [Test]
        public void ExtendedView_camera_follows_the_head_pose()
        {
            var scene = AdventureScene.Create();
            Start(Program.AllOn());
            Gaze(0.5f, 0.5f, yaw: 20);

            Frames(90);

            // Head sensitivity 0.5 scales 20 degrees to 30; the gaze at the centre adds nothing.
            Assert.That(Yaw(scene.Camera.transform), Is.EqualTo(30).Within(1));
            Assert.That(Yaw(EyeTrackingPluginManager.ExtendedView.CameraWithExtendedView.transform), Is.EqualTo(30).Within(1));
        }

        [Test]
        public void ExtendedView_switched_off_leaves_the_camera_alone()
        {
            var scene = AdventureScene.Create();
            var settings = Program.AllOn();
            // A fresh ExtendedViewSettings with only the sensitivity set counts as switched off.
            // Gaze and head yaw must then move nothing, hence the tight tolerance.
            settings.ExtendedView = new ExtendedViewSettings { HeadViewSensitivityScale = 0.5f };
            Start(settings);
            Gaze(0.9f, 0.5f, yaw: 20);

            Frames(60);

            Assert.That(Yaw(scene.Camera.transform), Is.EqualTo(0).Within(0.01));
        }

        [Test]
        public void Without_the_desktop_settings_features_are_off_until_written()
        {
            var scene = AdventureScene.Create();
            var settings = Program.AllOn();
            // With empty plug-in settings every feature is off. Writing the full settings later
            // must switch Extended View on without a restart.
            Start(new GamePluginSettings());
            Gaze(0.5f, 0.5f, yaw: 20);
            Frames(30);
            Assert.That(Yaw(scene.Camera.transform), Is.EqualTo(0).Within(0.01));

            Write(settings);
            Frames(90);

            // Same result as with the settings written at start: 20 degrees of yaw becomes 30.
            Assert.That(Yaw(scene.Camera.transform), Is.EqualTo(30).Within(1));
        }

        [Test]
        public void CleanUi_fades_the_hud_while_not_looked_at()
        {
            var scene = AdventureScene.Create();
            Start(Program.AllOn());

            Frames(60);

            // No gaze is set, so the HUD is not looked at and has faded to 0.2 after 60 frames.
            Assert.That(scene.Hud.alpha, Is.EqualTo(0.2f).Within(0.01));
        }

        [Test]
        public void Player_moves_before_the_game_camera_exists()
        {
            var scene = AdventureScene.Create();
            Start(Program.AllOn());
            Frames(5);
            // Clearing the instance after start mimics the game camera not existing yet.
            // UpdateMovement is private, hence the reflection.
            GameCamera.Instance = null;

            var move = typeof(PlayerController).GetMethod("UpdateMovement", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Assert.DoesNotThrow(() => move.Invoke(PlayerController.Instance, null));
        }

        [Test]
        public void InteractAtGaze_targets_and_focuses_what_is_looked_at()
        {
            var scene = AdventureScene.Create();
            Start(Program.AllOn());
            // The gaze goes to the chest's viewport point, so only the chest, not the door, may
            // gain focus.
            var chest = Camera.main.WorldToViewportPoint(scene.Chest.transform.position);
            Gaze(chest.x, chest.y);

            Frames(30);

            Assert.That(Private<Interactable>(scene.Gui, "Target"), Is.SameAs(scene.Chest));
            Assert.That(scene.Chest.FocusCount, Is.GreaterThan(0));
            Assert.That(scene.Door.FocusCount, Is.EqualTo(0));
        }

        [Test]
        public void FlashlightAtGaze_points_the_light_where_the_gaze_meets_the_wall()
        {
            var scene = AdventureScene.Create();
            Start(Program.AllOn());
            Gaze(0.8f, 0.5f);

            Frames(120);

            var expected = Camera.main.ScreenPointToRay(new Vector3(0.8f * Screen.width, 0.5f * Screen.height));
            // Walks along the gaze ray to the plane z = 19.5: t = (19.5 - origin.z) / direction.z.
            // For example, origin z -10 and direction z 0.9 give t ≈ 32.8.
            var onWall = expected.GetPoint((19.5f - expected.origin.z) / expected.direction.z);
            Assert.That(Vector3.Distance(scene.Flashlight.flashlightTarget.position, onWall), Is.LessThan(0.1f));
        }

        [Test]
        public void Logo_popup_shows_then_fades_out_once()
        {
            // The shown flag is static. Resetting it lets the popup appear in this test whatever
            // ran before.
            typeof(TobiiPopup).GetField("_isAlreadyShown", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
            AdventureScene.Create();
            Start(Program.AllOn());

            Frames(60);
            // Mid-fade, 60 frames in, the logo is drawn at alpha 0.70.
            Assert.That(StandIn.Drawn, Has.Some.Contains("alpha 0.70"));
            Frames(240);
            // After 240 more frames no texture is drawn at all: the popup has faded and does not
            // return.
            Assert.That(StandIn.Drawn, Has.None.StartsWith("texture"));
        }

        [Test]
        public void GameInspector_opens_on_ctrl_shift_t_and_lists_the_scene()
        {
            AdventureScene.Create();
            Start(Program.AllOn());
            Frames(2);
            // Before the shortcut the inspector is closed and lists nothing.
            Assert.That(StandIn.Drawn, Has.None.Contains("Door"));

            StandIn.SetKey(KeyCode.LeftControl, true);
            StandIn.SetKey(KeyCode.LeftShift, true);
            StandIn.SetKey(KeyCode.T, true);
            Frames(1);
            // Only T is released. Control and Shift stay held for the rest of the test.
            StandIn.SetKey(KeyCode.T, false);
            Frames(2);

            Assert.That(StandIn.Drawn, Has.Some.Contains("Door"));
        }
    }
}
