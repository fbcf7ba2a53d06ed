/*
 * Supplies the home page HTML to the UI by publishing a HomePageReadyMessage through the event
 * aggregator on the UI thread. LoadHomePageBody prefers home.html in a fixed folder under the
 * user's local application data. It falls back to the first embedded resource whose name ends in
 * home.html. LoadHomePagesNextVersion downloads a fresh copy from the configured HomePageUrl,
 * swaps it in as home.html, then reloads.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Schema;
using Caliburn.Micro;
using Tobii.Oem.Gaming.InfiniteScreen.Gui.Messages;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public class LoadWebContentService : ILoadWebContentService
    {
        private readonly IEventAggregator _eventAggregator;


        private string HomePageFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Tobii", "Tobii GameHub"); }
        }

        public LoadWebContentService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void LoadHomePageBody()
        {
            // A missing or unreadable local file falls back to the embedded copy; if neither
            // exists, no message is published.
            if (!SetHomePageFromFile())
            {
                SetDefaultHomePage();
            }
        }

        private bool SetHomePageFromFile()
        {
            string homeFilePath = Path.Combine(HomePageFolder, "home.html");
            try
            {         
                if(File.Exists(homeFilePath))
                {
                    _eventAggregator.PublishOnUIThreadAsync(new HomePageReadyMessage{Body = File.ReadAllText(homeFilePath)});
                    return true;
                }
            }
            catch (IOException)
            {
                // Only IOException is caught; other exceptions from reading, such as
                // UnauthorizedAccessException, propagate.
                return false;
            }

            return false;
        }

        private void SetDefaultHomePage()
        {
            var defaultHomePageFilePath =
                Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("home.html"));

            if (!String.IsNullOrEmpty(defaultHomePageFilePath))
            {
               
                _eventAggregator.PublishOnUIThreadAsync(
                    new HomePageReadyMessage()
                    {
                        Body =
                            new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(defaultHomePageFilePath)).
                            ReadToEnd()
                    });
            }
        }

        public void LoadHomePagesNextVersion()
        {
            // Without a HomePageUrl setting, nothing is downloaded or reloaded.
            var homeUrl = System.Configuration.ConfigurationManager.AppSettings["HomePageUrl"];
            if (homeUrl != null)
            {
                var homeFilePath = Path.Combine(HomePageFolder, "home.html");
                var nextHomePage = Path.Combine(HomePageFolder, "nextVersion.html");
                using (var wc = new WebClient ())
                {
                    if (!Directory.Exists(HomePageFolder))
                    {
                        Directory.CreateDirectory(HomePageFolder);
                    }

                    try
                    {
                       // Downloading to a separate file first leaves the existing home.html
                       // untouched when the request fails.
                       wc.DownloadFile(homeUrl, nextHomePage);
                    }
                    catch (WebException)
                    {
                        return;
                    }

                    if (File.Exists(homeFilePath))
                    {
                        File.Delete(homeFilePath);
                    }

                    // File.Move throws if the target already exists, which is why the old file is
                    // deleted first.
                    File.Move(nextHomePage, homeFilePath);

                    LoadHomePageBody();

                }
            }


        }
    }
}
