/*
 * Warns when a translation is longer than the resource's maximum length.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class LocalizationTextShouldNotExceedMaxLengthRule : ILocalizationRule
    {
        public bool Enabled { get; set; } = true;
        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // A MaxLength of zero or less means no limit, and trailing whitespace is not counted.
            // With MaxLength 5, "Hallo  " trims to 5 and passes, while "Hallo!" is 6 and warns.
            if (resource.MaxLength > 0 && newText != null && newText.TrimEnd().Length > resource.MaxLength) 
            {
                return new LocalizationWarning(component, language) 
                {
                    Type = LocalizationWarning.ExceedMaxLength,
                    Name = resource.Name, 
                    Value = resource.Value, 
                    Message = "Should not be tranlsated " + oldText + "  (" + oldText   + ")"
                };
            }
            return null;
        }
    }
}
