/*
 * Warns when a translation changed even though the resource carries none of the CHANGED, NEW or
 * DELETE markers.
 */
namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class TextShouldNotHaveChangedIfNotMarkedRule : ILocalizationRule
    {
        /// <summary>
        /// Unlike the other rules, Enabled starts false here.
        /// </summary>
        public bool Enabled { get; set; }
        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // A non-empty previous text is required. For example, status "" with old "Hallo" and
            // new "Hi" warns, and a new text of null also differs from the old one, so it warns
            // too.
            if (resource.Status != "CHANGED" && resource.Status != "NEW" && !string.IsNullOrEmpty(oldText) && oldText != newText && !resource.IsDeleted && resource.Status != "DELETE")
            {
                return new LocalizationWarning(component, language)
                {
                    Type = LocalizationWarning.TextShouldNotChangedIfNotMarked,
                    Name = resource.Name,
                    Value = resource.Value,
                    ResourceStatus = resource.Status,
                    Message = "Text should not have changed old [" + oldText + "] new [" + newText + "]"
                };
            }
            return null;
        }
    }
}
