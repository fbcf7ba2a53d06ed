/*
 * Home tab view model whose actions each record a usage statistic and then open a web page in the
 * system's default handler. The constructor keeps the recorder and subscribes the instance to the
 * event aggregator. Each page address comes either from application settings or from a literal in
 * the method.
 */
using System;
using System.Diagnostics;

using Caliburn.Micro;
using System.Configuration;

using Tobii.Oem.Gaming.Common.Statistics;

namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels
{
    public class HomeViewModel : Screen, IMainScreenViewModelItem
    {
        private IUsageStatisticsRecorder _usageStatisticsRecorder;
        public string Icon => "HomeTabIcon";
        public string Caption => "Home";

        public HomeViewModel(IEventAggregator events, ILoadWebContentService loadWebContent, IUsageStatisticsRecorder usageStatisticsRecorder)
        {
            events.Subscribe(this);
            _usageStatisticsRecorder = usageStatisticsRecorder;
        }

        public void GoToTobiiGaming()
        {
            // Recording comes before launching, so the event is logged even if Process.Start
            // throws.
            _usageStatisticsRecorder.Record("goto.web.gaming");
            Process.Start(ConfigurationManager.AppSettings["TobiiGamingUrl"]);
        }

        public void FindOutMoreAboutEliteDangerous()
        {
            // All three game-page actions share one event name, and the second argument tells the
            // games apart.
            _usageStatisticsRecorder.Record("goto.web.gamepage", "Elite Dangerous");
            Process.Start("https://vendor-site.example/games/elite-dangerous/");
        }

        public void FindOutMoreAboutGhostRecon()
        {
            _usageStatisticsRecorder.Record("goto.web.gamepage", "Ghost Recon");
            Process.Start("https://vendor-site.example/games/ghost-recon-wildlands/");
        }

        public void FindOutMoreAboutTheHunter()
        {
            _usageStatisticsRecorder.Record("goto.web.gamepage", "The Hunter");
            Process.Start("https://vendor-site.example/games/the-hunter-call-of-the-wild/");
        }
    }
}
