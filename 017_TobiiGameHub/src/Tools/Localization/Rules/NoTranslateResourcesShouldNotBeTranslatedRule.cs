/*
 * Warns when a resource marked as not-to-be-translated has any text in the translated file.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class NoTranslateResourcesShouldNotBeTranslatedRule : ILocalizationRule
    {
        public bool Enabled { get; set; } = true;

        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // Any non-null text triggers the warning, even an empty one or one identical to the
            // source value.
            if (resource.NoTranslate && newText != null)
            {
                return new LocalizationWarning(component, language)
                {
                    Type = LocalizationWarning.NoTextShouldNotBeTranslated,
                    Name = resource.Name,
                    Value = "from " + resource.Value + " To " + newText,
                    Message = "No translate text should not be translated at all"
                };
            }
            return null;
        }
    }
}
