using Autofac;
using NUnit.Framework;
using Tobii.Oem.Gaming.GameHub.Domain.Features;
using Tobii.Oem.Gaming.GameHub.Core.UnityGamePlugins.Settings;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features;

namespace Tobii.Oem.Gaming.GameHub.Tests.Gui
{
    [TestFixture]
    public class FeatureViewModelFactoryTests
    {
        [Test]
        public void EachFeatureGetsItsOwnSettingsViewModel_AnUnknownOneThePlainToggle()
        {
            using (var container = GuiContainer.Build())
            {
                var viewModels = container.Resolve<IFeatureViewModelFactory>();
                // Default plug-in settings are enough; only the feature names choose the view
                // models.
                var features = container.Resolve<IUnityFeatureFactory>().Configure(new GamePluginSettings());

                Assert.IsInstanceOf<ExtendedViewFeatureViewModel>(viewModels.Create(features.Create("ExtendedView")));
                Assert.IsInstanceOf<DwellFeatureViewModel>(viewModels.Create(features.Create("Dwell")));
                var keys = viewModels.Create(features.Create("ZoomKey"));
                Assert.IsInstanceOf<KeyboardMappingFeatureViewModel>(keys);
                // The key-mapping feature starts with exactly one hotkey setting.
                Assert.That(((KeyboardMappingFeatureViewModel)keys).HotkeySettings, Has.Count.EqualTo(1));

                var unknown = viewModels.Create(new NamedUnsupportedFeature("Some feature"));
                // The exact type is checked, since every feature view model derives from
                // FeatureBaseViewModel.
                Assert.That(unknown.GetType(), Is.EqualTo(typeof(FeatureBaseViewModel)));
                Assert.That(unknown.FeatureName, Is.EqualTo("Some feature"));
            }
        }
    }
}
