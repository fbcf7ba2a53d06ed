extern alias app;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
using app::Tobii.GameHub.Tools.Localization;
using app::Tobii.GameHub.ViewModels.Features;
using app::Tobii.GameHub.Experimental.TuningValuesPOC;
using app::Tobii.GameHub.Experimental.TuningValuesPOC.ViewModels;
using Tobii.GameHub.Domain.Utils;
using Tobii.GameHub.Domain.Interfaces;
using Tobii.GameHub.Infrastructure.Input;
using Tobii.GameHub.Infrastructure.Input.Hotkeys;
using Tobii.GameHub.Next.Core;
using Tobii.GameHub.Next.Core.Model;
using Message = Tobii.GameHub.Next.Core.Message;
using Tobii.Gaming.Common.Net;
using Tobii.Gaming.Common.Net.Abstractions;
using Tobii.Gaming.Common.Net.Extensions;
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
        /// <summary>
        /// Each test that needs a harness sets this field. TearDown then disposes it whether the
        /// test passed or failed.
        /// </summary>
        private AppHarness _h;

        [TearDown]
        public void TearDown()
        {
            // The null check is needed because some tests never create a harness. Clearing the
            // field stops a later test that fails before assigning it from disposing this one
            // again.
            _h?.Dispose();
            _h = null;
        }

        [Test]
        public void StartsTheStoreAndTheStartUpTasksAndASecondCopysSignalOpensTheMainWindow()
        {
            _h = new AppHarness();
            // This subscribes before Start, so an open message published during start-up is still
            // counted.
            var opened = _h.Published<OpenMainWindowMessage>();
            _h.Start();
            _h.Scan();

            // WaitFor blocks until the store's state meets the condition and returns that state.
            Assert.That(_h.WaitFor(s => s.GameInfos.Count > 0).GameInfos.Values.Select(g => g.Title), Does.Contain("Arma 3"), "the catalogue is loaded");

            // What EntryPoint does in a second copy before it exits.
            _h.ShowEvent.Set();

            AppHarness.Eventually(() => opened.Count == 1, "the open message");
            Assert.That(opened.Single().TopMost, Is.False);
        }

        [Test]
        public void TheSingleInstanceCheckIsNamedAfterTheExesGuid()
        {
            // As EntryPoint.Main: the GUID read from the exe names the mutex a second copy finds taken.
            var guid = typeof(app::Tobii.GameHub.EntryPoint).Assembly.GetAssemblyGuid();
            // Both mutexes live in one process, created in this order. The first takes the name
            // and the second finds it taken. Both are disposed at the end of the method.
            using var first = new SingleInstanceApplicationMutex(guid);
            using var second = new SingleInstanceApplicationMutex(guid);
            Assert.That((first.IsFirstInstance, second.IsFirstInstance), Is.EqualTo((true, false)));
        }

        [Test]
        public void TheHomeTabShowsTheHomePageForThisVersionAndItsErrorUntilReloaded()
        {
            _h = new AppHarness();
            var home = _h.Resolve<HomeTabViewModel>();

            home.Reload();

            // The address carries a lang query part first, then the app version and product.
            Assert.That(home.HomePageAddress, Does.StartWith(Resources.HomePageUrl + "?lang=").And.Contains("&ghversion=1.0.0&product="));
            Assert.That(home.ShouldOpenExternally("https://elsewhere.example/page"), Is.True);

            // An error for a page the app opened outside does not show the error; only an error
            // for the home page address does.
            _h.Resolve<IEventAggregator>().PublishOnCurrentThread(new BrowserErrorMessage("https://elsewhere.example/page"));
            Assert.That(home.IsErrorVisible, Is.False, "a page opened outside fails there");
            _h.Resolve<IEventAggregator>().PublishOnCurrentThread(new BrowserErrorMessage(home.HomePageAddress));
            Assert.That(home.IsErrorVisible, Is.True);

            // Reload clears the error shown for the home page.
            home.Reload();
            Assert.That(home.IsErrorVisible, Is.False);
        }

        [Test]
        public void SettingsInstallAnUpdateRestartAndOpenSupport()
        {
            _h = new AppHarness();
            // Offers version 1.1.0 from the harness root. Once installed, it sits under app-1.1.0
            // and its version appears in parentheses.
            Harness.Feed(_h.Root, "1.1.0");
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
            // This argument makes the run a first run, which is what shows onboarding.
            _h = new AppHarness("--squirrel-firstrun");
            var done = _h.Published<FragmentChangedMessage>();
            var onboarding = _h.Resolve<OnboardingFragmentsViewModel>();

            Assert.That(onboarding.ShowToUser, Is.True);
            // The casts fix the fragment order: installation, then EULA, then info. A change of
            // order fails here with an InvalidCastException.
            var installation = (InstallationOnboardingFragmentViewModel)onboarding.ActiveItem;
            // Only the start menu shortcut is turned off, so the files show that each choice is
            // honoured separately.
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
            // A second harness sees what this run stored, so onboarding stays hidden. The using
            // disposes it; TearDown disposes only _h.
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
            var changed = new List<string>();
            // Subscribed before activation so that the property changes raised by Activate are
            // recorded.
            page.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            ((IActivate)page).Activate();

            Assert.That(changed, Does.Contain(nameof(page.ProfileListViewModel)).And.Contain(nameof(page.ToastViewModel)), "a view bound before activation shows them");
            Assert.That(page.ContentState, Is.EqualTo(DisplayableContent.Install));
            Assert.That(page.GameStatusViewModel.ShowBrowseForGameButton, Is.True, "not installed: browse for it");
            page.IsSupportedApplicationEnabled = !arma.IsEnabled;
            // Read back after the set, so the wait below matches whatever value the page gave the
            // game.
            var enabled = arma.IsEnabled;
            _h.WaitFor(s => s.GameSettings.TryGetValue(arma.GameInfo.Id, out var settings) && settings.IsEnabled == enabled);

            // What the games tab does when the page opens (SelectGameMessage).
            _h.Resolve<AbreVinci.Embryo.App.IMessageDispatcher<Message>>().DispatchMessage(new Message.SelectGame(arma.GameInfo.Id));
            // The profile is created only after the store has taken this game as selected.
            _h.WaitFor(s => s.SelectedGameId == arma.GameInfo.Id);
            page.ProfileListViewModel.CreateNewProfile.Execute(null);
            AppHarness.Eventually(() => dialogs.Count == 1, "the profile settings dialog");
            Assert.That(dialogs[0].ViewModel, Is.InstanceOf<ProfileSettingsDialogAdapterViewModel>());

            // The extended view's enable hotkey, captured from the gamepad in the dialog the message opens.
            var extendedView = page.FeatureSettingsListViewModel.FeatureViewModels.OfType<ExtendedViewFeatureViewModel>().Single();
            extendedView.ControlsSection.BindEnableDisableHotkey();
            AppHarness.Eventually(() => captures.Count == 1, "the capture message");
            var dialog = _h.Resolve<System.Func<IHotkeyRelay, HotkeySettingsMessage, HotkeyRelayViewModel>>()(_h.Resolve<IHotkeyRelay>(), captures[0]);
            _h.StandIn("XINPUT_STANDIN", "None", "A", "None");
            // The input thread started with the app polls the gamepad.
            AppHarness.Eventually(() => dialog.CanApply, "A pressed and released");
            dialog.Apply();
            // The hotkey is null until one is applied, hence the ?. in the pattern.
            _h.WaitFor(s => s.GameSettings[arma.GameInfo.Id].FeatureSettings[FeatureId.ExtendedView] is FeatureSettings.ExtendedView settings
                            && settings.EnableDisableHotkey?.Activator is HotkeyComponent.XInputController { XInputControllerButton: XInputControllerButton.A });

            page.LearnMore();
            Assert.That(_h.Browser.Opened, Is.EqualTo(new[] { arma.GameInfo.Url }));
        }

        [Test]
        public void WithTheToolsToggleOnTheToolsListTogglesAndMetricPartsAndResetTheEulaAndOnboarding()
        {
            _h = new AppHarness();
            _h.Toggles["ShowToolsFeatureToggle"] = "true";
            Assert.That(_h.Resolve<GameHubSettingsViewModel>().OpenToolsVisibility, Is.True);
            _h.Resolve<Tobii.GameHub.Domain.Interfaces.IEulaOnboarding>().AcceptEula();
            _h.Resolve<Tobii.GameHub.Core.Registry.IGameHubRegistryKey>().ShowOnboardingInfo = false;
            var onboarding = _h.Resolve<OnboardingFragmentsViewModel>();
            Assert.That(onboarding.ShowToUser, Is.False);

            var settingsTool = _h.Resolve<SettingsToolViewModel>();
            // Onboarding and EULA are reset from the tools page. ShowEula then brings onboarding
            // back with the EULA fragment active.
            settingsTool.ShowOnboarding();
            settingsTool.UnacceptEula();
            Assert.That(_h.Resolve<Tobii.GameHub.Domain.Interfaces.IEulaOnboarding>().ShowOnboarding, Is.True);
            settingsTool.ShowEula();
            Assert.That(onboarding.ShowToUser, Is.True);
            Assert.That(onboarding.ActiveItem, Is.InstanceOf<EulaOnboardingFragmentViewModel>());

            var toggles = _h.Resolve<FeatureToggleToolViewModel>().FeatureToggles;
            // Only toggles this test set to true are enabled; AlphaFeatureToggle is left unset.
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
            // The first whitelisted method name is sent once as a listed metric; a name outside
            // the list is sent alongside it.
            var listed = _h.Resolve<IMetricsStatisticsHandlerWhitelist>().WhiteListedMethodNames.First();

            metrics.Handle(new MetricApplicationEvent { MethodName = listed, EventDescription = listed, TargetDescription = "Shell" });
            metrics.Handle(new MetricApplicationEvent { MethodName = "NotListed", EventDescription = "NotListed", TargetDescription = "Shell" });

            // Only the listed metric reaches the statistics. Its key is "metric.", the method
            // name, "_Shell_", then the event description; a listed name X gives
            // "metric.X_Shell_X".
            Assert.That(_h.Statistics.Records.Select(r => r.Key), Is.EqualTo(new[] { $"metric.{listed}_Shell_{listed}" }));
            // With the log toggle on, the unlisted metric still reaches the log, at Info.
            Assert.That(_h.Log.Has(LogEntrySeverity.Info, "Key: 'metric.NotListed_Shell_NotListed'"), Is.True);
        }

        [Test]
        public void TheOutputExperimentSendsTheHeadPoseOverAWebSocketOnThisMachineAndSharedMemory()
        {
            _h = new AppHarness();
            _h.Toggles["LoadExperimentFeatureToggle"] = "true";
            _h.StandIn("EYETRACKER_STANDIN", "0.5 0.5 20 0 0");
            _h.Start();
            var experiments = _h.Resolve<ExperimentsRepo>();
            Assert.That(experiments.Enabled, Is.True);
            var output = (ExtendedViewAPIViewModel)experiments.LoadAll().OfType<GameHubExtendedViewExperiment>().Single().Load();
            var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // Another test run on this machine may hold the output's fixed port for a while.
            var deadline = System.DateTime.UtcNow.AddMinutes(1);
            // Polls every 200 ms for up to a minute. After the deadline the test goes on even if
            // the port is still held.
            while (!PortIsFree(WebSocketOutput.Port) && System.DateTime.UtcNow < deadline)
                System.Threading.Thread.Sleep(200);
            // The outputs are switched on before the client connects, so that the web socket has a
            // server listening.
            foreach (var each in output.Outputs)
                each.Enabled = true;
            using var client = new WebSocketSharp.WebSocket("ws://127.0.0.1:7887/GameHub");
            client.OnMessage += (_, e) => received.Enqueue(e.Data);
            client.Connect();

            output.Enabled = true;

            AppHarness.Eventually(() => output.Yaw > 1f, "the head pose");
            AppHarness.Eventually(() => received.Any(m => (float)Newtonsoft.Json.Linq.JObject.Parse(m)["yawDegrees"] > 1f), "the web socket message");
            // OpenExisting throws if the file is not there yet. The file is opened only after the
            // web socket message has arrived, when the output is already running.
            using var memory = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting(SharedMemoryOutput.DataFileName);
            using var view = memory.CreateViewAccessor();
            // The data struct is read from offset 0 of the shared view.
            AppHarness.Eventually(() => { view.Read(0, out SharedMemoryExtendedViewData data); return data.Yaw > 1f; }, "the shared memory");
            // Switches off in reverse order, master switch first, so the port and shared memory
            // are released before the harness is disposed.
            output.Enabled = false;
            foreach (var each in output.Outputs)
                each.Enabled = false;
        }

        [Test]
        public void TheGallerysSearchSortAndFilterSendTheirChoicesAndLoadMoreShowsFifteenMore()
        {
            _h = new AppHarness();
            var searches = _h.Published<SearchBarMessage>();
            var sorts = _h.Published<SortGamesMessage>();

            _h.Resolve<SearchBarViewModel.Factory>()(Resources.SearchDescription).SearchString = "  Arma   3 ";
            _h.Resolve<SortListViewModel>().SelectedSortOrder = GameSortOrder.PublishedDateDescending;
            var applied = 0;
            var genre = _h.Resolve<GameFilterItemViewModel.Factory>()("Simulation", () => applied++);
            genre.Enabled = true;
            // Setting the same value a second time does not apply the filter again, so applied
            // stays at 1.
            genre.Enabled = true;

            // The search string is lower-cased and split on runs of spaces: "  Arma   3 " gives
            // "arma" and "3".
            Assert.That(searches.Single().SearchTerms, Is.EqualTo(new[] { "arma", "3" }));
            Assert.That(sorts.Single().SortOrder, Is.EqualTo(GameSortOrder.PublishedDateDescending));
            Assert.That(applied, Is.EqualTo(1));

            // The games list's view (a WPF collection view here) limited as GamesTabViewModel limits it.
            var games = new BindableCollection<string>(Enumerable.Range(0, 20).Select(i => "game " + i));
            // With 20 games and MaxCount 15, the view shows 15 and reports hidden items.
            var shown = new LimitedCollectionView<BindableCollection<string>, string>(games, int.MaxValue) { MaxCount = 15 };
            Assert.That(shown.Count, Is.EqualTo(15));
            Assert.That(shown.HasHiddenItems, Is.True);
            // An insert at the front shows first, and the count stays at 15.
            games.Insert(0, "new game");
            Assert.That(shown.First(), Is.EqualTo("new game"));
            Assert.That(shown.Count, Is.EqualTo(15));
            games.RemoveAt(3);
            // After the removal there are 20 games again, and the view shows the first 15 of them
            // in source order.
            Assert.That(shown.ToArray(), Is.EqualTo(games.Take(15).ToArray()));
            // MaxCount 30 covers all 20 games, so nothing is hidden.
            shown.MaxCount += 15;
            Assert.That(shown.ToArray(), Is.EqualTo(games.ToArray()));
            Assert.That(shown.HasHiddenItems, Is.False);
        }

        [Test]
        public void TheStatusOfAnInstalledGameAsksForItsOutputToBeSetUpAndSetupWithoutTheVcRuntimeAsksForIt()
        {
            _h = new AppHarness();
            var prerequisites = _h.Published<PrerequisiteMessage>();
            _h.Start();
            // Fakes an install: a folder with an empty arma3.exe, plus an uninstall entry naming
            // it, so that the scan finds the game installed.
            var folder = Directory.CreateDirectory(Path.Combine(_h.Root, "games", "Arma 3")).FullName;
            File.WriteAllText(Path.Combine(folder, "arma3.exe"), "");
            _h.Registry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AppTestsArma", ("DisplayName", "Arma 3"), ("InstallLocation", folder));
            _h.Scan();
            var arma = _h.Resolve<ISupportedApplicationRepository>().GetAll().Single(g => g.GameInfo.Title == "Arma 3");
            var page = _h.Resolve<SupportedApplicationViewModel.Factory>()(arma);
            ((IActivate)page).Activate();
            var status = page.GameStatusViewModel;

            Assert.That(page.ContentState, Is.EqualTo(DisplayableContent.Configurations));
            Assert.That(status.ShowBrowseForGameButton, Is.False);
            Assert.That(status.ShowSetup && status.CanSetup, Is.True);
            // The label's resource name is the blocking HID's name followed by
            // "DisabledConfigureButtonTitle".
            Assert.That(status.SetupButtonLabel, Is.EqualTo(Resources.ResourceManager.GetString(((Tobii.GameHub.Domain.SupportedHid.SupportedHidApplication)arma).ExtendedViewFeature.BlockingHid.Name + "DisabledConfigureButtonTitle")));

            // Wait blocks until setup has finished. Without the VC++ runtime, setup ends with
            // VCRedistMissing and one PrerequisiteMessage.
            status.ConfigureBlockingHid(true).Wait();

            Assert.That(status.SetupError, Is.EqualTo(Resources.VCRedistMissing));
            Assert.That(prerequisites, Has.Count.EqualTo(1), "the shell shows the VC++ dialog");
        }

        [Test]
        public void ThirdPersonCameraAndUnityFeatureSettingsReachTheStore()
        {
            _h = new AppHarness();
            _h.Toggles["Show123AllGamesFeatureToggle"] = "true";
            _h.Start();
            _h.Scan();
            var games = _h.Resolve<ISupportedApplicationRepository>().GetAll().ToList();
            SupportedApplicationViewModel Page(ISupportedApplication game)
            {
                var page = _h.Resolve<SupportedApplicationViewModel.Factory>()(game);
                ((IActivate)page).Activate();
                return page;
            }
            // Waits until the store holds this feature for the game and the condition holds, then
            // reads it from that state.
            FeatureSettings Stored(ISupportedApplication game, FeatureId id, System.Func<FeatureSettings, bool> until) =>
                _h.WaitFor(s => s.GameSettings.TryGetValue(game.GameInfo.Id, out var settings) && settings.FeatureSettings.TryGetValue(id, out var feature) && until(feature))
                    .GameSettings[game.GameInfo.Id].FeatureSettings[id];

            var xplane = games.Single(g => g.GameInfo.Title == "X-Plane 12");
            var camera = Page(xplane).FeatureSettingsListViewModel.FeatureViewModels.OfType<ThirdPersonCameraFeatureViewModel>().Single();
            camera.Distance = 3.5f;
            Assert.That(((FeatureSettings.ThirdPersonCamera)Stored(xplane, FeatureId.ThirdPersonCamera, f => ((FeatureSettings.ThirdPersonCamera)f).Distance == 3.5f)).Distance, Is.EqualTo(3.5f));

            var unity = games.OfType<Tobii.GameHub.Domain.SupportedUnity.SupportedUnityApplication>().Single();
            var features = Page(unity).FeatureSettingsListViewModel.FeatureViewModels.ToList();
            Assert.That(features.OfType<UnityCenterAtGazeFeatureViewModel>().Count() + features.OfType<UnityExtendedViewFeatureViewModel>().Count(), Is.EqualTo(2));
            // Aim at gaze has no view model of its own. It is found by exact type and by its
            // localized title.
            var aimAtGaze = features.Single(f => f.GetType() == typeof(FeatureBaseViewModel) && f.FeatureTitle == Resources.ResourceManager.GetString("UnityAimAtGazeTitle"));
            aimAtGaze.Enabled = !aimAtGaze.Enabled;
            var expected = aimAtGaze.Enabled;
            Stored(unity, FeatureId.UnityAimAtGaze, f => f.IsEnabled == expected);
        }

        [Test]
        public void TheLocalizationToolReportsMissingTranslationsWithTheAppsRules()
        {
            _h = new AppHarness();
            string Resx(string folder, params (string Name, string Value)[] entries)
            {
                Directory.CreateDirectory(Path.Combine(_h.Root, folder));
                // Only the original file has no language suffix. The others are Swedish, so
                // warnings report the language "sv".
                var path = Path.Combine(_h.Root, folder, folder == "original" ? "Resources.resx" : "Resources.sv.resx");
                File.WriteAllText(path, "<root>" + string.Concat(entries.Select(e => $"<data name=\"{e.Name}\" xml:space=\"preserve\"><value>{e.Value}</value></data>")) + "</root>");
                return path;
            }
            var original = Resx("original", ("Play", "Play"), ("Quit", "Quit"));
            // The old files translate both texts, but the translated files lack Quit. That gives
            // exactly one TextIsMissing, for Quit in sv.
            Resx("old", ("Play", "Spela"), ("Quit", "Avsluta"));
            Resx("translated", ("Play", "Spela"));

            var tool = new LocalizationTool { OutputFolder = Path.Combine(_h.Root, "out") };
            var report = tool.Run(new LocalizationOptions
            {
                PathToOriginalResourceFile = original,
                PathToOldResourceFiles = Path.Combine(_h.Root, "old"),
                PathToTranslatedResourceFiles = Path.Combine(_h.Root, "translated"),
            }, _h.Resolve<System.Collections.Generic.IEnumerable<app::Tobii.GameHub.Tools.Localization.Rules.ILocalizationRule>>());

            Assert.That(tool.Warning, Is.Null);
            Assert.That(report.Warnings.Where(w => w.Type == LocalizationWarning.TextIsMissing).Select(w => (w.Name, w.Language)), Is.EqualTo(new[] { ("Quit", "sv") }));
            Assert.That(File.Exists(Path.Combine(tool.ReportsFolderName, "AllReport.xml")), Is.True);
        }

        [Test]
        public void TheLocalizationToolReportsAMissingTranslationOfATextNamingGameHub()
        {
            _h = new AppHarness();
            string Resx(string folder, string fileName, string data)
            {
                Directory.CreateDirectory(Path.Combine(_h.Root, folder));
                var path = Path.Combine(_h.Root, folder, fileName);
                File.WriteAllText(path, "<root>" + data + "</root>");
                return path;
            }
            var original = Resx("original", "Resources.resx", "<data name=\"Title\"><value>Game Hub</value></data>");
            // The old and translated files hold no entries, so Title is missing even though its
            // text names the app.
            Resx("old", "Resources.sv.resx", "");
            Resx("translated", "Resources.sv.resx", "");

            var report = new LocalizationTool { OutputFolder = Path.Combine(_h.Root, "out") }.Run(new LocalizationOptions
            {
                PathToOriginalResourceFile = original,
                PathToOldResourceFiles = Path.Combine(_h.Root, "old"),
                PathToTranslatedResourceFiles = Path.Combine(_h.Root, "translated"),
            }, _h.Resolve<System.Collections.Generic.IEnumerable<app::Tobii.GameHub.Tools.Localization.Rules.ILocalizationRule>>());

            Assert.That(report.Warnings.Select(w => (w.Type, w.Name)), Is.EqualTo(new[] { (LocalizationWarning.TextIsMissing, "Title") }));
        }

        [Test]
        public void TheTuningValuesExperimentKeepsAValueWithinItsRange()
        {
            _h = new AppHarness();
            _h.Toggles["AlphaFeatureToggle"] = "true";
            var experiments = _h.Resolve<ExperimentsRepo>().LoadAll().ToList();
            // Only the tuning experiment loads, because LoadExperimentFeatureToggle is not set
            // here.
            Assert.That(experiments.Select(e => e.GetType()), Is.EqualTo(new[] { typeof(TuningValuesExperiment) }), "the output experiment needs LoadExperimentFeatureToggle");

            var values = (TuningValueRepositoryViewModel)experiments[0].Load();
            var value = values.TuningValues.First();
            // A value above its range reads back as the maximum after a reload; with Max 10,
            // setting 11 reads back as 10.
            value.Value = value.Max + 1;
            values.LoadAll();

            Assert.That(values.TuningValues.Single(v => v.Name == value.Name).Value, Is.EqualTo(value.Max));
        }

        [Test]
        public void AForcedTrackerTypeReplacesTheConnectedTrackersAndIsNotRemembered()
        {
            _h = new AppHarness();
            _h.Toggles["ForceD2CFeatureToggle"] = "true";
            _h.Toggles["ForceHorizonFeatureToggle"] = "true";
            _h.StandIn("EYETRACKER_STANDIN", "0.5 0.5 0 0 0");
            _h.Start();

            // With both force toggles on, the tracker reports D2C.
            Assert.That(_h.WaitFor(s => s.TrackerStatus.IsAnyTrackerConnected).TrackerStatus.Capability, Is.EqualTo(TrackerCapability.D2C), "the first forced type");
            // A forced type is not written to the tracker capability cache.
            Assert.That(File.Exists(Path.Combine(_h.Root, "cache", "lastKnownTrackerCapability.json")), Is.False);
        }

        private static bool PortIsFree(int port)
        {
            // The port counts as free only if a loopback listener can bind it. Stop in finally
            // releases it either way, so another process can still take it afterwards.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
            try
            {
                listener.Start();
                return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
