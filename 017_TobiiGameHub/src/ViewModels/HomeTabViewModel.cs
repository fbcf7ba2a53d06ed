/*
 * Backs the home tab's embedded browser. Once the Chromium control reports it is initialised, it
 * builds the home page address from the configured URL, the version, the UI culture and the
 * tracker product. ShouldOpenExternally decides which links leave the app, and browser errors on
 * home-site pages show an error panel that Reload hides again.
 */
namespace Tobii.GameHub.ViewModels
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Caliburn.Micro;
    using Tobii.GameHub.Core;
    using Tobii.GameHub.Core.FeatureToggles.Toggles;
    using Tobii.GameHub.CustomControls;
    using Tobii.GameHub.Domain.NextAdapters;
    using Tobii.GameHub.Next.Core.Model;
    using Tobii.GameHub.Properties;

    public class HomeTabViewModel : Screen, IGameHubWebBrowserController, IHandle<BrowserErrorMessage>
    {
        private string _homePageAdress = "about:blank";
        private readonly ITrackerStatusAdapter _trackerStatusAdapter;
        private readonly IVersion _gameHubVersion;
        private readonly string _homePageUrl;

        public HomeTabViewModel(ITrackerStatusAdapter trackerStatusAdapter, IVersion gameHubVersion, UseStagingDiscoveryFeatureToggle useStagingDiscoveryFeatureToggle, IEventAggregator eventAggregator)
        {
            eventAggregator?.Subscribe(this);
            _trackerStatusAdapter = trackerStatusAdapter;
            _gameHubVersion = gameHubVersion;
            _homePageUrl = (useStagingDiscoveryFeatureToggle.Enabled)
                    ? Tobii.GameHub.Properties.Resources.HomePageUrlStaging
                    : Tobii.GameHub.Properties.Resources.HomePageUrl;
        }

        public string HomePageAddress
        {
            get { return _homePageAdress; }
            private set { Set(ref _homePageAdress, value); }
        }

        private bool _isErrorVisible;

        public bool IsErrorVisible
        {
            get { return _isErrorVisible; }
            private set { Set(ref _isErrorVisible, value); }
        }

        /// <summary>
        /// Polls every 50 ms until the browser is initialised; until then the address stays
        /// about:blank.
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            while (!GameHubWebBrowser.IsChromiumInitialized)
            {
                await Task.Delay(50);
            }

            HomePageAddress = GetHomePageAddress();
        }

        #region IGameHubWebBrowserController

        public event Action RequestReload;

        public void OpenExternally(string url)
        {
            // Process.Start runs on a thread-pool thread, so the caller does not wait for the
            // external program to start.
            Task.Run(() => Process.Start(url));
        }

        public bool ShouldOpenExternally(string url)
        {
            // Open internally if the site host name matches the one we are loading
            var domain = _homePageUrl.Split('/').Last();
            // The text after the last slash of the home URL is cut at its first dot, so a segment
            // such as abc.def yields abc, and any URL containing that text stays inside the app.
            domain = domain.Split('.').First();

            return !url.Contains(domain);
        }

        public void Reload()
        {
            IsErrorVisible = false;
            HomePageAddress = GetHomePageAddress();
            RequestReload?.Invoke();
        }
        #endregion

        private string GetHomePageAddress()
        {
            string url = _homePageUrl;
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
            string version = _gameHubVersion.CurrentVersion;
            string trackerProduct = _trackerStatusAdapter.TrackerStatus.TrackerProductType.ToUrlString();

            // Beta builds send only the version; other builds also send the culture name, such as
            // en-US, and the tracker product string.
            return _gameHubVersion.IsBeta ? url + "?ghversion=" + version : $"{url}?lang={cultureInfo}&ghversion={version}&product={trackerProduct}";
        }

        public void Handle(BrowserErrorMessage message)
        {
            // The error panel appears only for pages that would open internally.
            if (!ShouldOpenExternally(message.Url))
            {
                IsErrorVisible = true;
            }
        }
    }
}
