/*
 * Warns when a non-reserved resource has no entry in the translated file.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class ResourceShouldHaveTranslationRule : ILocalizationRule
    {
        public bool Enabled { get; set; } = true;

        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // An empty string counts as present. Reserved resources are exempt here and are
            // covered by the reserved-resource rule instead.
            if (newText == null && !resource.IsReserved)
            {
                return new LocalizationWarning(component, language)
                {
                    Type = LocalizationWarning.TextIsMissing,
                    Name = resource.Name,
                    Value = resource.Value,
                    Message = "Text is missing"
                };
            }
            return null;
        }
    }
}
