using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autofac;
using NUnit.Framework;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core.Hids;
using Tobii.Oem.Gaming.InfiniteScreen.Core.SupportedApplications;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    /// <summary>
    /// Each title edits its own configuration when its game starts (Activate), with the vJoy
    /// device configured as the GUI does.
    /// </summary>
    public class GameConfigurationTests
    {
        private IContainer _container;
        private VJoy _vJoy;

        [SetUp]
        public void SetUp()
        {
            _container = TestHost.Build();
            _vJoy = _container.Resolve<VJoy>();
            // Runs before any game starts, so the configuration edits refer to a configured device
            // and its GUID.
            _vJoy.Configure();
        }

        [TearDown]
        public void TearDown() => _container.Dispose();

        private T StartGame<T>(string installFolder = null) where T : SupportedHidApplication
        {
            var game = _container.Resolve<IEnumerable<ISupportedApplication>>().OfType<T>().Single();
            if (installFolder != null)
            {
                Assert.That(game.TrySetInstallLocation(new DirectoryInfo(installFolder)), Is.True);
            }

            // Activate receives a null process, so the edits must not depend on process details.
            // Deactivate follows so that each start is a full cycle.
            game.Activate(null);
            game.Deactivate(null);
            return game;
        }

        /// <summary>
        /// The form the device takes in controls.sii: backquoted, prefixed with di8, and with both
        /// GUIDs in braces. Guid.ToString gives lower case, hence ToUpperInvariant.
        /// </summary>
        private string VJoyDevice => "`di8.'{" + _vJoy.DeviceGuid.ToString().ToUpperInvariant() + "}|{" + VJoy.VJoyProductGuid.ToString().ToUpperInvariant() + "}'`";

        [Test]
        public void ArmaTitlesTurnOnFreeTrackInTheirProfilesButNotInTheVarsFiles()
        {
            var arma3 = Path.Combine(TestHost.HomePath("Arma 3"), "player.Arma3Profile");
            var arma3Vars = Path.Combine(TestHost.HomePath("Arma 3"), "player.vars.Arma3Profile");
            var arma2 = Path.Combine(TestHost.HomePath("ArmA 2 Other Profiles/player"), "player.ArmA2Profile");
            // Both flags are off, and an unrelated first line is present that must survive the
            // edit.
            File.WriteAllText(arma3, "difficulty=\"Regular\";\nclass freeTrackClass\n{\n\tenabled=0;\n\townSettings=0;\n};\n");
            File.WriteAllText(arma3Vars, "class freeTrackClass{enabled=0;ownSettings=0;};");
            File.WriteAllText(arma2, "freeTrack=0;\n");

            StartGame<Arma3>();
            StartGame<Arma2>();

            Assert.That(File.ReadAllText(arma3), Does.Contain("enabled=1;").And.Contain("ownSettings=1;").And.Not.Contain("enabled=0;").And.StartWith("difficulty"));
            // The vars profile holds the same class but must be left unchanged.
            Assert.That(File.ReadAllText(arma3Vars), Does.Contain("enabled=0;"));
            Assert.That(File.ReadAllText(arma2), Is.EqualTo("freeTrack=1;\n"));
        }

        [Test]
        public void EuroTruckSimulator2TakesTheFirstFreeJoystickSlotForVJoyAndBindsTheLookAxes()
        {
            var controls = Path.Combine(TestHost.HomePath(@"Euro Truck Simulator 2\profiles/4A6F686E"), "controls.sii");
            // Slot joy belongs to another device and joy2 is empty, so vJoy goes to joy2. The
            // steering binding on joy2 must be cleared, and the look axes move to vJoy's rx and
            // ry. The two constants are rewritten as well: c_jilookud from 0 to 1 and c_lr_dz from
            // 0.25 to 0.
            File.WriteAllText(controls, "device joy `di8.'{11111111-2222-3333-4444-555555555555}|{66666666-7777-8888-9999-000000000000}'`\n" +
                "device joy2 ``\ndevice joy3 ``\ninput j_steer `joy2.x`\ninput j_look_lr `joy.z`\ninput j_look_ud ``\n" +
                "constant c_jilookud 0\nconstant c_lr_dz 0.25\n");

            StartGame<EuroTruckSimulator2>();

            var text = File.ReadAllText(controls);
            Assert.That(text, Does.Contain("device joy2 " + VJoyDevice).And.Contain("device joy3 ``"));
            Assert.That(text, Does.Contain("input j_steer ``").And.Contain("input j_look_lr `joy2.rx`").And.Contain("input j_look_ud `joy2.ry`"));
            Assert.That(text, Does.Contain("constant c_jilookud 1").And.Contain("constant c_lr_dz 0"));
        }

        [Test]
        public void FarmingSimulator15CreatesItsGameConfigWithTheJoystickOnAndBindsTheVJoyLookAxes()
        {
            var folder = TestHost.HomePath("My Games/FarmingSimulator2015");
            // Device indices count from 0, so device="1" is the vJoy entry. Its AXIS_7 is taken by
            // accelerate, which must be unbound before the look axis takes it.
            File.WriteAllText(Path.Combine(folder, "inputBinding.xml"), "<inputBinding><devices><device name=\"Keyboard\" /><device name=\"vJoy Device\" /></devices>" +
                "<axis name=\"AXIS_ACCELERATE_VEHICLE\" device=\"1\" axis=\"AXIS_7\" /></inputBinding>");

            StartGame<FarmingSimulator15>();

            // The test never writes game.xml; starting the game must create it.
            var joystick = XDocument.Load(Path.Combine(folder, "game.xml")).Root.Element("input").Element("joystick");
            Assert.That(joystick.Attribute("enable").Value, Is.EqualTo("true"));
            var axes = XDocument.Load(Path.Combine(folder, "inputBinding.xml")).Root.Elements("axis").ToDictionary(a => a.Attribute("name").Value);
            Assert.That(axes["AXIS_ACCELERATE_VEHICLE"].Attribute("device").Value, Is.Empty);
            Assert.That(axes["AXIS_LOOK_LEFTRIGHT_VEHICLE"].Attribute("axis").Value, Is.EqualTo("AXIS_7"));
            Assert.That(axes["AXIS_LOOK_UPDOWN_VEHICLE"].Attribute("device").Value, Is.EqualTo("1"));
        }

        [Test]
        public void FlightSimulatorXMapsTheVJoyRotationAxesToThePanEvents()
        {
            var controls = Path.Combine(TestHost.TempPath("config/Microsoft/FSX/Controls"), "Standard.xml");
            // Only the map whose name holds the vJoy GUID is changed. Its XAxis binding is
            // replaced by the two pan axes.
            File.WriteAllText(controls, "<SimBase.Document><SimControls.Map><Name>KEYBOARD_MAIN</Name></SimControls.Map>" +
                "<SimControls.Map><Name>vJoy Device{" + _vJoy.DeviceGuid + "}</Name><Axis><AxName>XAxis</AxName></Axis></SimControls.Map></SimBase.Document>");

            StartGame<FlightSimulatorX>();

            var map = XDocument.Load(controls).Root.Elements("SimControls.Map").Last();
            Assert.That(map.Elements("Axis").Select(a => a.Element("AxName").Value + "=" + a.Element("AxEvent").Value),
                Is.EqualTo(new[] { "RxAxis=AXIS_PAN_HEADING", "RyAxis=AXIS_PAN_PITCH" }));
        }

        [Test]
        public void Il2RebindsTheHeadAxesToTheVJoyDeviceInTheGamesInputFiles()
        {
            var game = TestHost.TempPath("config/il2");
            File.WriteAllText(Path.Combine(TestHost.TempPath(@"config/il2/bin\game"), "Il-2.exe"), "");
            var input = TestHost.TempPath("config/il2/data/input");
            // The head axis starts on another joystick and must be moved to vJoy, while the other
            // actions are kept.
            File.WriteAllText(Path.Combine(input, "current.map"), "action(\"bc_fire\",\"State\",\"key_space\");\naction(\"bc_head_yaw_p\",\"State\",\"joy3_axis_x\");\n");
            File.WriteAllText(Path.Combine(input, "current.actions"), "&actions=action,command,invert|\nbc_fire,key_space,0|\nbc_head_yaw,joy3_axis_x,0|\n");

            StartGame<IL2SturmovikBattleOfStalingrad>(game);

            // The game names joysticks by their DirectInput enumeration index, so the expected
            // prefix depends on the device order.
            var joy = "joy" + _vJoy.FindDirectInputJoystickIndex() + "_";
            var map = File.ReadAllText(Path.Combine(input, "current.map"));
            Assert.That(map, Does.Contain("action(\"bc_head_yaw_p\",\"State\",\"" + joy + "axis_w\");").And.Contain("bc_fire").And.Not.Contain("joy3_axis_x"));
            Assert.That(File.ReadAllText(Path.Combine(input, "current.actions")), Does.Contain("bc_head_pitch,").And.Contain(joy + "axis_s"));

            // Without both files the game gets the pair shipped beside the app, rewritten alike.
            File.Delete(Path.Combine(input, "current.actions"));
            // No folder is passed here: the install location set earlier in this container still
            // applies.
            StartGame<IL2SturmovikBattleOfStalingrad>();
            Assert.That(File.ReadAllText(Path.Combine(input, "current.map")), Does.Not.Contain("bc_fire").And.Contain("\"" + joy + "axis_w\");"));
            Assert.That(File.ReadAllText(Path.Combine(input, "current.actions")), Does.StartWith("&actions=action,command,invert|").And.Contain(joy + "axis_s"));
        }

        [Test]
        public void DcsWorldGetsTheHeadTrackerPluginInItsBinFolderKeepingTheOldOneAsBackup()
        {
            var game = TestHost.TempPath("config/dcs");
            var bin = TestHost.TempPath("config/dcs/bin");
            File.WriteAllText(Path.Combine(bin, "DCS.exe"), "");
            File.WriteAllText(Path.Combine(bin, "HeadTracker.dll"), "old");

            StartGame<DcsWorld>(game);

            // Compared byte for byte with the plugin copied next to the test binaries.
            Assert.That(File.ReadAllBytes(Path.Combine(bin, "HeadTracker.dll")), Is.EqualTo(File.ReadAllBytes(Path.Combine(TestContext.CurrentContext.TestDirectory, "HeadTracker.dll"))));
            Assert.That(File.ReadAllText(Path.Combine(bin, "HeadTracker.dll.bak")), Is.EqualTo("old"));
        }
    }
}
