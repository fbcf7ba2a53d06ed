/*
 * Warns when a translation contains any of the listed placeholder strings, putting both the new
 * and the previous text into the warning.
 */
using System.Collections.Generic;
using System.Linq;

namespace Tobii.GameHub.Tools.Localization.Rules
{
    public class ForbiddenContentRule : ILocalizationRule
    {
        /// <summary>
        /// Contains is an ordinal, case-sensitive test, which is why both spellings are listed. A
        /// mixed-case "Xxx" would not match.
        /// </summary>
        private List<string> _forbiddenContent = new List<string> { "xxx", "XXX" };
        public bool Enabled { get; set; } = true;
        public LocalizationWarning Check(LocalizationResource resource, string oldText, string newText, string component, string language)
        {
            // Null or empty translations are skipped before the list is scanned.
            if (!string.IsNullOrEmpty(newText) && _forbiddenContent.Any(s => newText.Contains(s)))
            {
                return new LocalizationWarning(component, language)
                {
                    Type = LocalizationWarning.ForbiddenContent,
                    Name = resource.Name,
                    Value = "Forbidden content in translation " + newText,
                    Message = "Forbidden content in " + newText + " (" + oldText + ")"
                };
            }
            return null;
        }
    }
}
