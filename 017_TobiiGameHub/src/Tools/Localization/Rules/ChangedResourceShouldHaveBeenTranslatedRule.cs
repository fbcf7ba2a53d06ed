/*
 * Warns when a resource marked CHANGED still carries exactly the same translation as before.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class ChangedResourceShouldHaveBeenTranslatedRule : ILocalizationRule
    {
        public bool Enabled { get; set; } = true;

        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // A null oldText means there was no previous translation to compare against. For
            // example, status "CHANGED" with old "Hallo" and new "Hallo" warns, while a null new
            // text never equals a non-null old one.
            if (oldText != null && resource.Status == "CHANGED" &&  oldText == newText)
            {
                return new LocalizationWarning(component, language)
                {
                    Type = LocalizationWarning.TextNotChanged,
                    Name = resource.Name,
                    Value = resource.Value,
                    Message = "Text should have changed [" + oldText +"]"
                };
            }
            return null;
        }
    }
}
