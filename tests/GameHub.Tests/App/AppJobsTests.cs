extern alias app;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Caliburn.Micro;
using NUnit.Framework;
using app::Tobii.GameHub.CustomControls;
using app::Tobii.GameHub.Messages;
using app::Tobii.GameHub.ViewModels;
using app::Tobii.GameHub.ViewModels.Features.ExtendedView;
using app::Tobii.GameHub.Experimental;
using app::Tobii.GameHub.Experimental.ExtendedViewAPI;
using app::Tobii.GameHub.Experimental.ExtendedViewAPI.ViewModels;
using app::Tobii.GameHub.Tools.Metrics;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Infrastructure.Input;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Message = Tobii.GameHub.Next.Core.Message;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.GameHub.Domain.HidApis;
using Tobii.GameHub.Next.Infrastructure.Input;
using Resources = app::Tobii.GameHub.Properties.Resources;

namespace Tobii.GameHub.Tests.App
{
    /// <summary>
    /// The desktop app's jobs through its container (AppHarness), down from the view models the
    /// windows bind to. The windows, and the view models that build WPF lists (shell, games tab,
    /// localization tool), don't load under Mono.
    /// </summary>
    [TestFixture, NonParallelizable]
    public class AppJobsTests
    {
        private AppHarness _h;

        [TearDown]
        public void TearDown() => _h?.Dispose();

        [Test]
        public void StartsTheStoreAndTheStartUpTasksAndASecondCopysSignalOpensTheMainWindow()
        {
            _h = new AppHarness();
            var opened = _h.Published<OpenMainWindowMessage>();
            _h.Start();
            _h.Scan();

            Assert.That(_h.WaitFor(s => s.GameInfos.Count > 0).GameInfos.Values.Select(g => g.Title), Does.Contain("Arma 3"), "the catalogue is loaded");

            // What EntryPoint does in a second copy before it exits.
            _h.ShowEvent.Set();

            AppHarness.Eventually(() => opened.Count == 1, "the open message");
            Assert.That(opened.Single().TopMost, Is.False);
        }

        [Test]
        public void TheHomeTabShowsTheHomePageForThisVersionAndItsErrorUntilReloaded()
        {
            _h = new AppHarness();
            var home = _h.Resolve<HomeTabViewModel>();

            home.Reload();

            Assert.That(home.HomePageAddress, Does.StartWith(Resources.HomePageUrl + "?lang=").And.Contains("&ghversion=1.0.0&product="));
            Assert.That(home.ShouldOpenExternally("https://elsewhere.example/page"), Is.True);

            _h.Resolve<IEventAggregator>().PublishOnCurrentThread(new BrowserErrorMessage("https://elsewhere.example/page"));
            Assert.That(home.IsErrorVisible, Is.False, "a page opened outside fails there");
            _h.Resolve<IEventAggregator>().PublishOnCurrentThread(new BrowserErrorMessage(home.HomePageAddress));
            Assert.That(home.IsErrorVisible, Is.True);

            home.Reload();
            Assert.That(home.IsErrorVisible, Is.False);
        }

        [Test]
        public void SettingsInstallAnUpdateRestartAndOpenSupport()
        {
            _h = new AppHarness();
            Feed("1.1.0");
            var quits = _h.Published<QuitApplicationMessage>();
            var settings = _h.Resolve<GameHubSettingsViewModel>();
            AppHarness.Eventually(() => settings.IsNewVersionInstalled, "the update");
            Assert.That(settings.NewVersionInstalled, Is.EqualTo("(1.1.0)"));
            Assert.That(File.Exists(Path.Combine(_h.Root, "app-1.1.0", "GameHub.exe")), Is.True);
            settings.RestartApplication();
            AppHarness.Eventually(() => quits.Count == 1, "quit to restart");

            settings.OpenGameHubSupport();
            Assert.That(_h.Browser.Opened, Is.EqualTo(new[] { Resources.SyraVioSupportUrl }));
            Assert.That(_h.Statistics.Find("ext_url.support.open"), Has.Length.EqualTo(1));
        }

        [Test]
        public void OnboardingOffersShortcutsThenTheEulaThenGettingStartedOnTheFirstRun()
        {
            _h = new AppHarness("--squirrel-firstrun");
            var done = _h.Published<FragmentChangedMessage>();
            var onboarding = _h.Resolve<OnboardingFragmentsViewModel>();

            Assert.That(onboarding.ShowToUser, Is.True);
            var installation = (InstallationOnboardingFragmentViewModel)onboarding.ActiveItem;
            installation.AddStartMenuShortcut = false;
            installation.Continue();
            Assert.That(File.Exists(Path.Combine(_h.Root, "Desktop", "GameHub.url")), Is.True);
            Assert.That(File.Exists(Path.Combine(_h.Root, "Start Menu", "GameHub.url")), Is.False);

            var eula = (EulaOnboardingFragmentViewModel)onboarding.ActiveItem;
            eula.EulaAgree();
            Assert.That(_h.Resolve<Tobii.GameHub.Domain.Interfaces.IEulaOnboarding>().ShowOnboarding, Is.False);

            var info = (InfoOnboardingFragmentViewModel)onboarding.ActiveItem;
            info.GoToGettingStartedGuideWebpage();
            Assert.That(_h.Browser.Opened, Is.EqualTo(new[] { Resources.SyraVioGettingStartedUrl }));
            info.DoNotShowAgain = true;
            info.Continue();

            Assert.That(onboarding.ShowToUser, Is.False);
            Assert.That(done, Has.Count.EqualTo(1));
            using var next = new AppHarness();
            Assert.That(next.Resolve<OnboardingFragmentsViewModel>().ShowToUser, Is.False, "not again on the next run");
        }

        [Test]
        public void TheGamePageEnablesTheGameShowsItsStatusOpensTheProfileDialogAndCapturesAHotkey()
        {
            _h = new AppHarness();
            var dialogs = _h.Published<ProfileSettingsMessage>();
            var captures = _h.Published<HotkeySettingsMessage>();
            _h.Start();
            _h.Scan();
            var arma = _h.Resolve<ISupportedApplicationRepository>().GetAll().Single(g => g.GameInfo.Title == "Arma 3");
            var page = _h.Resolve<SupportedApplicationViewModel.Factory>()(arma);
            ((IActivate)page).Activate();

            Assert.That(page.ContentState, Is.EqualTo(DisplayableContent.Install));
            Assert.That(page.GameStatusViewModel.ShowBrowseForGameButton, Is.True, "not installed: browse for it");
            page.IsSupportedApplicationEnabled = !arma.IsEnabled;
            var enabled = arma.IsEnabled;
            _h.WaitFor(s => s.GameSettings.TryGetValue(arma.GameInfo.Id, out var settings) && settings.IsEnabled == enabled);

            // What the games tab does when the page opens (SelectGameMessage).
            _h.Resolve<AbreVinci.Embryo.App.IMessageDispatcher<Message>>().DispatchMessage(new Message.SelectGame(arma.GameInfo.Id));
            _h.WaitFor(s => s.SelectedGameId == arma.GameInfo.Id);
            page.ProfileListViewModel.CreateNewProfile.Execute(null);
            AppHarness.Eventually(() => dialogs.Count == 1, "the profile settings dialog");
            Assert.That(dialogs[0].ViewModel, Is.InstanceOf<ProfileSettingsDialogAdapterViewModel>());

            // The extended view's enable hotkey, captured from the gamepad in the dialog the message opens.
            var extendedView = page.FeatureSettingsListViewModel.FeatureViewModels.OfType<ExtendedViewFeatureViewModel>().Single();
            extendedView.ControlsSection.BindEnableDisableHotkey();
            AppHarness.Eventually(() => captures.Count == 1, "the capture message");
            var gamepadFile = Path.Combine(_h.Root, "gamepad.txt");
            File.WriteAllLines(gamepadFile, new[] { "None", "A", "None" });
            System.Environment.SetEnvironmentVariable("XINPUT_STANDIN", gamepadFile);
            try
            {
                var dialog = _h.Resolve<System.Func<IHotkeyRelay, HotkeySettingsMessage, HotkeyRelayViewModel>>()(_h.Resolve<IHotkeyRelay>(), captures[0]);
                var gamepad = _h.Resolve<XInputController>();
                for (var poll = 0; poll < 3; poll++) gamepad.Refresh();
                Assert.That(dialog.CanApply, Is.True);
                dialog.Apply();
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("XINPUT_STANDIN", null);
            }
            _h.WaitFor(s => s.GameSettings[arma.GameInfo.Id].FeatureSettings[FeatureId.ExtendedView] is FeatureSettings.ExtendedView settings
                            && settings.EnableDisableHotkey?.Activator is HotkeyComponent.XInputController { XInputControllerButton: XInputControllerButton.A });

            page.LearnMore();
            Assert.That(_h.Browser.Opened, Is.EqualTo(new[] { arma.GameInfo.Url }));
        }

        [Test]
        public void WithTheToolsToggleOnTheToolsListToggleshandlersAndResetTheEulaAndOnboarding()
        {
            _h = new AppHarness();
            _h.Toggles["ShowToolsFeatureToggle"] = "true";
            Assert.That(_h.Resolve<GameHubSettingsViewModel>().OpenToolsVisibility, Is.True);
            _h.Resolve<Tobii.GameHub.Domain.Interfaces.IEulaOnboarding>().AcceptEula();
            _h.Resolve<Tobii.GameHub.Core.Registry.IGameHubRegistryKey>().ShowOnboardingInfo = false;
            var onboarding = _h.Resolve<OnboardingFragmentsViewModel>();
            Assert.That(onboarding.ShowToUser, Is.False);

            var settingsTool = _h.Resolve<SettingsToolViewModel>();
            settingsTool.ShowOnboarding();
            settingsTool.UnacceptEula();
            Assert.That(_h.Resolve<Tobii.GameHub.Domain.Interfaces.IEulaOnboarding>().ShowOnboarding, Is.True);
            settingsTool.ShowEula();
            Assert.That(onboarding.ShowToUser, Is.True);
            Assert.That(onboarding.ActiveItem, Is.InstanceOf<EulaOnboardingFragmentViewModel>());

            var toggles = _h.Resolve<FeatureToggleToolViewModel>().FeatureToggles;
            Assert.That(toggles.Where(t => t.IsEnabled).Select(t => t.Description).ToArray(), Does.Contain("ShowToolsFeatureToggle").And.Not.Contain("AlphaFeatureToggle"));
            var statistics = _h.Resolve<StatisticsToolViewModel>();
            Assert.That(statistics.MetricHandlers, Is.EquivalentTo(new[] { "MetricsStatisticsHandler", "MetricsLogHandler" }));
            Assert.That(statistics.MetricPublishers, Is.EquivalentTo(new[] { "WpfButtonClickMetricsPublisher", "CaliburnActionMetricsPublisher" }));
        }

        [Test]
        public void UiMetricsGoToTheStatisticsWhenListedAndToTheLogWhenToggled()
        {
            _h = new AppHarness();
            _h.Toggles["LogMetricsToConsoleFeatureToggle"] = "true";
            var metrics = _h.StartUpTask<Metrics>();
            var listed = _h.Resolve<IMetricsStatisticsHandlerWhitelist>().WhiteListedMethodNames.First();

            metrics.Handle(new MetricApplicationEvent { MethodName = listed, EventDescription = listed, TargetDescription = "Shell" });
            metrics.Handle(new MetricApplicationEvent { MethodName = "NotListed", EventDescription = "NotListed", TargetDescription = "Shell" });

            Assert.That(_h.Statistics.Records.Select(r => r.Key), Is.EqualTo(new[] { $"metric.{listed}_Shell_{listed}" }));
            Assert.That(_h.Log.Has(LogEntrySeverity.Info, "Key: 'metric.NotListed_Shell_NotListed'"), Is.True);
        }

        [Test]
        public void TheOutputExperimentSendsTheHeadPoseOverAWebSocketOnThisMachineAndSharedMemory()
        {
            _h = new AppHarness();
            _h.Toggles["LoadExperimentFeatureToggle"] = "true";
            var tracker = Path.Combine(_h.Root, "tracker.txt");
            File.WriteAllLines(tracker, new[] { "0.5 0.5 20 0 0" });
            System.Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", tracker);
            try
            {
                _h.Start();
                var experiments = _h.Resolve<ExperimentsRepo>();
                Assert.That(experiments.Enabled, Is.True);
                var output = (ExtendedViewAPIViewModel)experiments.LoadAll().OfType<GameHubExtendedViewExperiment>().Single().Load();
                var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
                foreach (var each in output.Outputs)
                    each.Enabled = true;
                using var client = new WebSocketSharp.WebSocket("ws://127.0.0.1:7887/GameHub");
                client.OnMessage += (_, e) => received.Enqueue(e.Data);
                client.Connect();

                output.Enabled = true;

                AppHarness.Eventually(() => output.Yaw > 1f, "the head pose");
                AppHarness.Eventually(() => received.Any(m => (float)Newtonsoft.Json.Linq.JObject.Parse(m)["yawDegrees"] > 1f), "the web socket message");
                using var memory = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting(SharedMemoryOutput.DataFileName);
                using var view = memory.CreateViewAccessor();
                AppHarness.Eventually(() => { view.Read(0, out SharedMemoryExtendedViewData data); return data.Yaw > 1f; }, "the shared memory");
                output.Enabled = false;
                foreach (var each in output.Outputs)
                    each.Enabled = false;
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("EYETRACKER_STANDIN", null);
            }
        }

        /// <summary>A local folder feed holding one newer release.</summary>
        private void Feed(string version)
        {
            var feed = Directory.CreateDirectory(Path.Combine(_h.Root, "feed")).FullName;
            var content = Directory.CreateDirectory(Path.Combine(_h.Root, "package", "lib", "net48")).FullName;
            File.WriteAllText(Path.Combine(content, "GameHub.exe"), "new build");
            var package = Path.Combine(feed, $"GameHub-{version}-full.nupkg");
            System.Reflection.Assembly.Load("System.IO.Compression.FileSystem, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089")
                .GetType("System.IO.Compression.ZipFile").GetMethod("CreateFromDirectory", new[] { typeof(string), typeof(string) })
                .Invoke(null, new object[] { Path.Combine(_h.Root, "package"), package });
            using var stream = File.OpenRead(package);
            using var sha1 = SHA1.Create();
            File.WriteAllText(Path.Combine(feed, "RELEASES"),
                $"{string.Concat(sha1.ComputeHash(stream).Select(b => b.ToString("X2")))} GameHub-{version}-full.nupkg {stream.Length}\n");
        }
    }
}
