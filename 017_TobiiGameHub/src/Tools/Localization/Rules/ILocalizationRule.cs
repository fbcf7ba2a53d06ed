/*
 * A rule that can be switched on or off and checks one localization edit, comparing old and new
 * text for a component and language, and returns a warning.
 */
using Tobii.GameHub.Tools.Localization;

namespace Tobii.GameHub.Tools.Localization.Rules
{
    public interface ILocalizationRule
    {
        bool Enabled { get; set; }
        LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component,
            string language);
    }
}
