// Resources of the Gui (Resources.resx), in the form of a designer-generated class.
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings in Resources.resx.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("Tobii.Oem.Gaming.InfiniteScreen.Gui.Properties.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string AimAtGazeDescription => ResourceManager.GetString("AimAtGazeDescription", Culture);

        public static string ApplicationName => ResourceManager.GetString("ApplicationName", Culture);

        public static string CheckForUpdate => ResourceManager.GetString("CheckForUpdate", Culture);

        public static string Checking => ResourceManager.GetString("Checking", Culture);

        public static string CleanUiDescription => ResourceManager.GetString("CleanUiDescription", Culture);

        public static string ClickToDownLoadNewVersion => ResourceManager.GetString("ClickToDownLoadNewVersion", Culture);

        public static string ExtendedViewAngleDescription => ResourceManager.GetString("ExtendedViewAngleDescription", Culture);

        public static string FireAtGazeDescription => ResourceManager.GetString("FireAtGazeDescription", Culture);

        public static string FreeViewAngleDescription => ResourceManager.GetString("FreeViewAngleDescription", Culture);

        public static string GameTab => ResourceManager.GetString("GameTab", Culture);

        public static string GazeViewDirectDescription => ResourceManager.GetString("GazeViewDirectDescription", Culture);

        public static string GazeViewExtendedViewDescription => ResourceManager.GetString("GazeViewExtendedViewDescription", Culture);

        public static string GazeViewFreeViewDescription => ResourceManager.GetString("GazeViewFreeViewDescription", Culture);

        public static string GazeViewNoneDescription => ResourceManager.GetString("GazeViewNoneDescription", Culture);

        public static string HeadViewDirectDescription => ResourceManager.GetString("HeadViewDirectDescription", Culture);

        public static string HeadViewDynamicDescription => ResourceManager.GetString("HeadViewDynamicDescription", Culture);

        public static string HeadViewNoneDescription => ResourceManager.GetString("HeadViewNoneDescription", Culture);

        public static string HelpTab => ResourceManager.GetString("HelpTab", Culture);

        public static string HidDisabledConfigureButtonTitleResourceKeyName => ResourceManager.GetString("HidDisabledConfigureButtonTitleResourceKeyName", Culture);

        public static string HidDisabledConfigureDescriptionResourceKeyName => ResourceManager.GetString("HidDisabledConfigureDescriptionResourceKeyName", Culture);

        public static string HidDisabledHelpTextResourceKeyName => ResourceManager.GetString("HidDisabledHelpTextResourceKeyName", Culture);

        public static string HidDisabledHelpUrlResourceKeyName => ResourceManager.GetString("HidDisabledHelpUrlResourceKeyName", Culture);

        public static string HotkeyCenterDirectViewHelp => ResourceManager.GetString("HotkeyCenterDirectViewHelp", Culture);

        public static string HotkeyCenterViewHelp => ResourceManager.GetString("HotkeyCenterViewHelp", Culture);

        public static string InteractAtGazeDescription => ResourceManager.GetString("InteractAtGazeDescription", Culture);

        public static string InvalidGameExecutableLocation => ResourceManager.GetString("InvalidGameExecutableLocation", Culture);

        public static string KeyboardLightDescription => ResourceManager.GetString("KeyboardLightDescription", Culture);

        public static string NewVersionAvailableSettings => ResourceManager.GetString("NewVersionAvailableSettings", Culture);

        public static string OpenMainWindow => ResourceManager.GetString("OpenMainWindow", Culture);

        public static string PrimaryKey => ResourceManager.GetString("PrimaryKey", Culture);

        public static string QuitApplication => ResourceManager.GetString("QuitApplication", Culture);

        public static string RadialMenuDescription => ResourceManager.GetString("RadialMenuDescription", Culture);

        public static string SettingsTab => ResourceManager.GetString("SettingsTab", Culture);

        public static string SupportedApplicationConfigurationFileMissingMessage => ResourceManager.GetString("SupportedApplicationConfigurationFileMissingMessage", Culture);

        public static string SupportedApplicationConfigurationFileMissingMessageResourceKeyName => ResourceManager.GetString("SupportedApplicationConfigurationFileMissingMessageResourceKeyName", Culture);

        public static string SupportedApplicationHotkeyCenterDirectViewHelpResourceKeyName => ResourceManager.GetString("SupportedApplicationHotkeyCenterDirectViewHelpResourceKeyName", Culture);

        public static string ThisGameNeedsVjoyToBeInstalled => ResourceManager.GetString("ThisGameNeedsVjoyToBeInstalled", Culture);

        public static string UnableToDetectGameInstallLocation => ResourceManager.GetString("UnableToDetectGameInstallLocation", Culture);

        public static string UpToDate => ResourceManager.GetString("UpToDate", Culture);

        public static string ZoomAtGazeWhenPressed => ResourceManager.GetString("ZoomAtGazeWhenPressed", Culture);

        /// <summary>
        /// The tree holds no icon file; the system's application icon stands in.
        /// </summary>
        public static System.Drawing.Icon ApplicationIcon => System.Drawing.SystemIcons.Application;
    }
}
