/*
 * Warns when a resource flagged as deleted still appears in the translated file.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class DeletedResourceShouldNotExistRule : ILocalizationRule
    {
        public bool Enabled { get; set; } = true;
        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // A null newText means the key is absent from the translation. Any present value, even
            // an empty one, triggers the warning.
            if (resource.IsDeleted && newText != null)
            {
                return new LocalizationWarning(component, language)
                {
                    Type = LocalizationWarning.TextShouldNotExist,
                    Name = resource.Name,
                    Value = resource.Value,
                    Message = "Text should not exist"
                };
            }
            return null;
        }

    }
}
