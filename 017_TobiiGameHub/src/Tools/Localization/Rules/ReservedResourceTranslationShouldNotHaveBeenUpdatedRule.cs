/*
 * Warns when a reserved resource's translation was changed, reporting the old and new text.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class ReservedResourceTranslationShouldNotHaveBeenUpdatedRule : ILocalizationRule
    {
        public bool Enabled { get; set; } = true;

        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // A null oldText with new "X" warns. Removing the text entirely, so that the new text
            // is null or empty, does not warn.
            if (newText != oldText && !string.IsNullOrEmpty(newText) && resource.IsReserved)
            {
                return new LocalizationWarning(component, language)
                {
                    Type = LocalizationWarning.ReservedTextShouldNotBeTranslated,
                    Name = resource.Name,
                    Value = "from " + oldText + " To " + newText,
                    Message = "Reserved text should not be translated by agency."
                };
            }
            return null;
        }
    }
}
