/*
 * Checks that the test bootstrapper's Autofac container can build the main view model and returns
 * one shared event aggregator and one shared window manager, and that the Unity and HID game stubs
 * can be constructed. Each test builds a fresh container through
 * CreateForTest.ConfigureBootstrapper, so no registrations or instances carry over between tests.
 */
using Autofac;
using NUnit.Framework;
using Tobii.Oem.Gaming.GameHub.Tests.Helpers;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels;

namespace Tobii.Oem.Gaming.GameHub.Tests
{
    [TestFixture]
    public class BootstrapperTest
    {
        [Test]
        public void Bootstrapper_ShouldSetupAllDependeciesOfTheDefaultViewModel()
        {
            var container = CreateForTest.ConfigureBootstrapper();
            Assert.IsNotNull(container.Resolve<MainViewModel>());
        }

        [Test]
        public void EventAggregator_MustBeSameInstance_OtherwiseMessagesWillNotBeHandled()
        {
            var container = CreateForTest.ConfigureBootstrapper();
            // AreSame compares references, so the test passes only if both resolves return the
            // same object. If each resolve returned a new instance, publishers and subscribers
            // could hold different aggregators.
            Assert.AreSame(container.Resolve<Caliburn.Micro.IEventAggregator>(), container.Resolve<Caliburn.Micro.IEventAggregator>());
        }

        [Test]
        public void WindowManager_MustBeRegistred_BecauseItsResolvedInternallyByCaliburnMicro()
        {
            var container = CreateForTest.ConfigureBootstrapper();
            Assert.AreSame(container.Resolve<Caliburn.Micro.IWindowManager>(), container.Resolve<Caliburn.Micro.IWindowManager>());
        }

        [Test]
        public void CanCreateUnityGameStub()
        {
            Assert.IsNotNull(CreateForTest.UnityGame());
        }

        [Test]
        public void CanCreateHidGameStub()
        {
            Assert.IsNotNull(CreateForTest.HidGame());
        }
    }
}
