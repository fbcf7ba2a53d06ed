/*
 * Warns when a resource marked NEW already has a previous translation, which suggests it was not
 * really new.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class NewShouldNotAlreadyBeTranlsatedRule : ILocalizationRule
    {
        public bool Enabled { get; set; } = true;
        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // "resx" is the language LocalizationTool derives from an unsuffixed file such as
            // "Strings.resx", so the neutral file is exempt. An empty or null previous text does
            // not count as translated.
            if (resource != null
                && resource.Status == "NEW" 
                && !string.IsNullOrEmpty(oldText) 
                && language != "resx")
            {
                return new LocalizationWarning(component, language)
                {
                    Type = LocalizationWarning.NewTextsShouldNotAlreadyBeTranslated,
                    Name = resource.Name,
                    Value = resource.Value ?? "",
                    Message = "New text added but already translated: " + newText + ", existing: " + oldText
                };
            }
            return null;
        }
    }
}
