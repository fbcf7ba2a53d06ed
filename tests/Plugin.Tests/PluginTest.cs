using System;
using System.IO;
using System.Reflection;
using NUnit.Framework;
using PluginHost;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using UnityEngine;

namespace EyeTrackingPlugin.Tests
{
    /// <summary>
    /// Each test is a fresh game run in this process: an empty stand-in scene, the settings written to shared memory
    /// as the desktop app writes them, the plug-in started through its own start, and gaze and head pose fed through
    /// the tracker stand-in's sample file.
    /// </summary>
    public abstract class PluginTest
    {
        private static int _run;
        private SharedSettings _settings;
        private string _folder;

        [SetUp]
        public void NewRun()
        {
            StandIn.Reset();
            GameGUI.SceneInteractables.Clear();
            GameManager.Instance = MonoSingleton<GameManager>.instance = null;
            Realmforge.Client.GlobalsGame.GodsCamera = null;
            AssetManager.MainCamera = null;
            CameraControlMoveCameraPatch.LastYaw = CameraControlMoveCameraPatch.LastPitch = 0;
            _folder = Path.Combine(Path.GetTempPath(), "PluginTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            Gaze(0.5f, 0.5f);
        }

        [TearDown]
        public void EndRun()
        {
            _settings?.Dispose();
            _settings = null;
            Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", null);
            Directory.Delete(_folder, true);
        }

        /// <summary>Writes the settings and calls the plug-in's start, as the desktop app and the game do.</summary>
        protected void Start(GamePluginSettings settings)
        {
            var name = "PluginTests" + ++_run;
            _settings = new SharedSettings(name);
            _settings.Write(settings);
            EyeTrackingPluginManager.Init(name);
        }

        /// <summary>A change the desktop app writes while the game runs.</summary>
        protected void Write(GamePluginSettings settings) => _settings.Write(settings);

        /// <summary>Gaze in viewport units, head yaw and pitch in degrees, from the next frame on.</summary>
        protected void Gaze(float x, float y, float yaw = 0, float pitch = 0)
        {
            var file = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, FormattableString.Invariant($"{x} {y} {yaw} {pitch} 0"));
            Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", file);
        }

        protected static void Frames(int count)
        {
            for (var i = 0; i < count; i++) StandIn.Step(1 / 60f);
        }

        protected static T Private<T>(object instance, string field) =>
            (T)instance.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(instance);

        protected static float Yaw(Transform t) => Mathf.DeltaAngle(0, t.eulerAngles.y);
    }
}
