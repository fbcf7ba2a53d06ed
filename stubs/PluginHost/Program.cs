// Host example for the game plug-in: plays the game's part and no more. It stands up the adventure game's scene,
// writes the settings as the desktop app does, loads the plug-in and calls its start, steps frames and prints what
// the features did. Gaze and head pose come from the file EYETRACKER_STANDIN names (one sample a frame); unset, the
// host writes a sample file of its own: looking at the door, then turning the head right to the chest.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using UnityEngine;

namespace PluginHost
{
    public static class Program
    {
        public const string GameFolder = "AdventureGame";

        public static int Main(string[] args)
        {
            var frames = args.Length > 0 ? int.Parse(args[0]) : 300;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("EYETRACKER_STANDIN")))
            {
                var samples = Path.Combine(Path.GetTempPath(), "PluginHost-samples.txt");
                File.WriteAllLines(samples, Enumerable.Range(0, 300).Select(f =>
                    f < 120 ? "0.5 0.5" : $"0.5 0.45 {Math.Min(17.7f, (f - 120) / 4f)} 0 0"));
                Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", samples);
            }

            var scene = AdventureScene.Create();
            using (var settings = new SharedSettings(GameFolder))
            {
                settings.Write(AllOn());
                var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EyeTrackingPlugin.dll"));
                plugin.GetType("EyeTrackingPlugin.EyeTrackingPluginManager").GetMethod("Init").Invoke(null, new object[] { GameFolder });

                for (var frame = 1; frame <= frames; frame++)
                {
                    StandIn.Step(1 / 60f);
                    if (frame % 30 == 0)
                    {
                        Console.WriteLine(Report(scene));
                    }
                }
            }

            foreach (var line in StandIn.Log.Distinct())
            {
                Console.WriteLine(line);
            }

            return 0;
        }

        public static GamePluginSettings AllOn() => new GamePluginSettings
        {
            ExtendedView = new ExtendedViewSettings
            {
                Enabled = true, GazeViewResponsiveness = 0.5f, GazeViewMinimumExtensionAngleDegrees = 0.5f, HeadViewSensitivityScale = 0.5f
            },
            CleanUi = new CleanUiSettings { Enabled = true },
            InteractAtGaze = new InteractAtGazeSettings { Enabled = true },
            FlashlightAtGaze = new FlashlightAtGazeSettings { Enabled = true },
            RadialMenus = new RadialMenusSettings { Enabled = true },
            FireAtGaze = new FireAtGazeSettings { Enabled = true },
            GazeAware = new GazeAwareSettings { Enabled = true },
            CenterAtGaze = new CenterAtGazeSettings { Enabled = true, CenterKey = (int)KeyCode.Space },
        };

        private static string Report(AdventureScene scene)
        {
            var angles = scene.Camera.transform.eulerAngles;
            var target = typeof(GameGUI).GetField("Target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.Gui) as Interactable;
            var logo = StandIn.Drawn.FirstOrDefault(d => d.StartsWith("texture"));
            return $"t={Time.unscaledTime:F1}s camera yaw={Mathf.DeltaAngle(0, angles.y):F1} pitch={Mathf.DeltaAngle(0, angles.x):F1}" +
                   $" | gaze target={(target != null ? target.name : "-")} | HUD alpha={scene.Hud.alpha:F2}" +
                   $" | flashlight at {scene.Flashlight.flashlightTarget.position} | logo {(logo == null ? "gone" : logo.Substring(logo.LastIndexOf("alpha")))}";
        }
    }
}
