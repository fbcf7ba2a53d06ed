/*
 * Settings for the localization tool: where the source, previous and translated resource files
 * are, and which cultures to skip (en-ZW by default).
 */
namespace Tobii.GameHub.Tools.Localization
{
    public class LocalizationOptions
    {
        public string PathToOriginalResourceFile { get; set; }
        public string PathToOldResourceFiles { get; set; }
        public string PathToTranslatedResourceFiles { get; set; }
        public string[] IgnoreResources { get; set; } = {"en-ZW"};
    }
}
