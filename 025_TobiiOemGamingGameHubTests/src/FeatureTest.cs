/*
 * Checks three things about features and their view models. By reflection, every feature type from
 * All.FeatureTypes must have a view model named after it. The feature view model factory must map
 * InfiniteScreenHidFeature to its own view model rather than a default one. A test that is ignored
 * checks that Caliburn.Micro's ViewLocator finds a real view for each feature view model. The
 * factory test resolves both the factory and the feature from a fresh test container, so the
 * feature it passes in is the stub registered for InfiniteScreenHidFeature.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using Autofac.Features.Indexed;
using Caliburn.Micro;
using NUnit.Framework;
using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid;
using Tobii.Oem.Gaming.GameHub.Domain.SupportedHid.HidMappers;
using Tobii.Oem.Gaming.GameHub.Tests.Helpers;
using Tobii.Oem.Gaming.InfiniteScreen.Gui;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Features;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    [TestFixture]
    public class FeatureTest
    {
        [Test]
        [Apartment(ApartmentState.STA)]
        [Ignore("Alex 20170313, Dont know if this is possible to test, investigate")]
        public void ViewLocator_ShouldBeAbleToCreateViewsForEachFeature()
        {
            // The returned container is discarded; the call is made for its side effect of setting
            // up Caliburn's view naming conventions.
            CreateForTest.ConfigureBootstrapper();
            foreach (var viewModelType in All.FeatureViewModels())
            {
                var view = ViewLocator.LocateForModelType(viewModelType, null, null);
                // ViewLocator substitutes a TextBlock when it finds no matching view, so getting a
                // TextBlock back means the lookup failed.
                Assert.IsNotInstanceOf(typeof(System.Windows.Controls.TextBlock), view, $"Could not locate view for {viewModelType.Namespace}, {viewModelType.Name}, Caliburn has replaced it with a textblock");
            }
        }

        [Test]
        public void ForEveryFeatureModel_ThereShouldBeASpecificFeatureViewModel()
        {
            const string viewModelSuffix = "ViewModel";
            Assembly assembly = Assembly.GetAssembly(typeof(FeatureViewModel));
            // Only simple type names are collected, so a matching name in any namespace of the GUI
            // assembly satisfies the check.
            var featureViewModels = assembly.GetTypes()
                .Where(t => t.Name.EndsWith(viewModelSuffix))
                .Select(t => t.Name)
                .ToList();
               
            foreach (var supportedHid in All.FeatureTypes().Select(f => f.Name))
            {
                // For example, the feature type InfiniteScreenHidFeature passes only if a type
                // named InfiniteScreenHidFeatureViewModel exists in the GUI assembly.
                Assert.That(featureViewModels.Contains($"{supportedHid}{viewModelSuffix}"), 
                    $"There is no viewmodel for {supportedHid}, expected a {supportedHid}{viewModelSuffix}.cs in {assembly.FullName}");
            }
        }

        [Test]
        public void Create_ForFreeTrackHidFeature_ShouldCreateHidMapperFeatureViewModel()
        {
            var container = CreateForTest.ConfigureBootstrapper();
            var viewModelFactory = container.Resolve<IFeatureViewModelFactory>();
            // The container maps this service to InfiniteScreenFeatureForTest, so the factory
            // receives that stub subclass, not the production feature.
            var feature = container.Resolve<InfiniteScreenHidFeature>();

            Assert.IsInstanceOf<InfiniteScreenHidFeatureViewModel>(viewModelFactory.Create(feature),
                "Make sure its mapped and not set to the default viewmodel");
        }
    }
}
