/*
 * Warns when a translation drops a protected word that appears in the source value.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class SpecialWordsShouldNotBeTranslatedRule : ILocalizationRule
    {
        /// <summary>
        /// "Tobii" is checked first. Because "Tobii eye tracking" contains it, a translation
        /// lacking "Tobii" is reported under "Tobii".
        /// </summary>
        private List<string> _specialWords = new List<string>() { "Tobii", "Tobii eye tracking" };

        public bool Enabled { get; set; } = true;

        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            foreach (var specialWord in _specialWords)
            {
                // Comparisons are case-sensitive, and a missing translation is skipped. The loop
                // returns on the first missing word, so a resource gets at most one such warning.
                if (resource.Value.Contains(specialWord) && newText != null && !newText.Contains(specialWord))
                {
                    return new LocalizationWarning(component, language)
                    {
                        Type = LocalizationWarning.MissingSpecialWord,
                        Name = resource.Name,
                        Value = resource.Value,
                        Message = "Missing word " + specialWord + " in translations -> " + newText
                    };
                }
            }
            return null;
        }
    }
}
