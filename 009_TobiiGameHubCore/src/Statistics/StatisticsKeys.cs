/*
 * Dot-separated statistics key strings grouped by prefix. As const fields, their values are
 * compiled into every assembly that uses them, so a changed value only reaches callers that are
 * rebuilt.
 */
namespace Tobii.GameHub.Core.Statistics
{
    public static class StatisticsKeys
    {
        /// <summary>
        /// Application lifecycle keys, all under the "app." prefix.
        /// </summary>
        public const string AppStart = "app.start";
        public const string AppOpen = "app.open";
        public const string AppQuit = "app.quit";

        /// <summary>
        /// Per-game session keys, sharing the "game." prefix.
        /// </summary>
        public const string GameStart = "game.start";
        public const string GameActivateTracking = "game.activate_tracking";
        public const string GameDeactivateTracking = "game.deactivate_tracking";
        public const string GameStop = "game.stop";

        /// <summary>
        /// Nested under "game.settings", so it groups with the game keys above by prefix.
        /// </summary>
        public const string FeatureSettingsChanged = "game.settings.feature_changed";

        /// <summary>
        /// Game counts per source; the Steam total sits one level deeper, under "game_count.steam".
        /// </summary>
        public const string GamesCountISE = "game_count.ise";
        public const string GamesCountUnity = "game_count.unity";
        public const string GamesCountSource = "game_count.source";
        public const string GamesCountSteamTotal = "game_count.steam.total";

        /// <summary>
        /// Link keys use "ext_url.", except OpenGamePage, which has its own "game_page." prefix.
        /// </summary>
        public const string OpenSupportPage = "ext_url.support.open";
        public const string OpenFeedbackPage = "ext_url.feedback.open";
        public const string OpenDiscord = "ext_url.discord.open";
        public const string OpenGamePage = "game_page.open";
        public const string OpenTobiiGamingPage = "ext_url.tobii_gaming.open";

        /// <summary>
        /// The only key under "eyetracker.".
        /// </summary>
        public const string EyetrackerModel = "eyetracker.model";

        /// <summary>
        /// The two InfinteScreen constants share "hotkey.", ShowSettingsPressed uses "show." like
        /// the keys below, and the settings keys sit under "settings.autostart".
        /// </summary>
        public const string InfinteScreenEnableHotkeyPressed = "hotkey.enable.pressed";
        public const string InfinteScreenResetHeadHotkeyPressed = "hotkey.resetHead.pressed";
        public const string ShowSettingsPressed = "show.settings.pressed";
        public const string SettingsHiddenAutostart = "settings.autostart.hidden";
        public const string SettingsAutostartEnabled = "settings.autostart.enabled";

        public const string ShowHomePressed = "show.home.pressed";
        public const string ShowGamesPressed = "show.games.pressed";

        /// <summary>
        /// Onboarding keys, all under "onboarding.".
        /// </summary>
        public const string OnboardingOpen = "onboarding.open";
        public const string OnboardingClosed = "onboarding.closed";
        public const string OnboardingDoNotShowAgainPressed = "onboarding.do_not_show_again.pressed";
        public const string OnboardingGuideLinkPressed = "onboarding.guide_link.pressed";

        public const string BannerLinkPressed = "banner.link.pressed";

        /// <summary>
        /// Gallery and games-list presses use separate prefixes, "gallery." and "games_list.".
        /// </summary>
        public const string GalleryGamePressed = "gallery.game.pressed";
        public const string GamesListGamePressed = "games_list.game.pressed";
    }
}
