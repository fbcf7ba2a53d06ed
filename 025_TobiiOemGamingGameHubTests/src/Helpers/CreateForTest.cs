/*
 * Shortcut factories for tests: a synchronous event aggregator, a configured test container, and
 * stub Unity and HID game applications built from fixed test values and stub services. Each call
 * constructs new objects, so tests that use these factories do not share instances.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Tobii.Oem.Gaming.GameHub.Domain;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedUnity;
using Tobii.Oem.Gaming.GameHub.Tests.Helpers.Stubs;
using Autofac;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.InfiniteScreen.Core;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;

namespace Tobii.Oem.Gaming.GameHub.Tests.Helpers
{
    public static class CreateForTest
    {
        public static IEventAggregator EventAggregator()
        {
            return new EventAggregatorForTest();
        }

        public static IContainer ConfigureBootstrapper()
        {
            // A new bootstrapper per call means each returned container, with its shared
            // instances, is independent of the others.
            var bb = new BootstrapperForTest();
            return bb.ConfigureForTest();
        }

        public static SupportedUnityApplication UnityGame()
        {
            // The plugin settings carry an empty feature list, so the Unity game stub exposes no
            // features through them.
            return new SupportedUnityApplication(
                new ProcessEventSourceForTest(),
                new UnityGamePluginInvoker(),
                "AAA_Unity_game_plugin_identifier",
                "AAA Unity Game",
                "AAA_Unity_Game_processName",
                "AAA_Unity_Game_WebPage",
                new UnityGamePluginSettings(new GamePluginSettings(), new List<IFeature>()),
                new SettingsPersistenceStub(),
                new StatisticsRecorderStub(),
                null);
        }

        public static SupportedHidApplication HidGame()
        {
            // Uses a fixed title and the default installed = true.
            return HidGame("HID Game for test");
        }

         public static SupportedHidApplication HidGame(string name, bool installed = true)
        {
            // The stub receives fresh stub services and null in the fifth position. The name
            // becomes the game's title, which SupportedApplicationsTest reads back as Title.
            var infiniteScreenGameStub = new InfiniteScreenGameStub(new ProcessEventSourceForTest(),
                new SettingsSerializerStub(),
                new SettingsPersistenceStub(),
                new StatisticsRecorderStub(),
                null,
                name);
            // FakeInstallThisApp is called only when installed is true; passing false skips it.
            if (installed)
            {
                infiniteScreenGameStub.FakeInstallThisApp();
            }
            return infiniteScreenGameStub;
        }
    }
}
