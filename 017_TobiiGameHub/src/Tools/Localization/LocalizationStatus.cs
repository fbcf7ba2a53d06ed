using System;
using System.Linq;

namespace Tobii.GameHub.Tools.Localization
{
    /// <summary>
    /// Status keywords written in the free text of a resx comment, such as RESERVED or NOTRANSLATE.
    /// </summary>
    public static class LocalizationStatus
    {
        /// <summary>
        /// True when the comment holds the keyword as a word of its own, in any case.
        /// </summary>
        public static bool ContainsStatus(string comment, string status)
        {
            if (string.IsNullOrWhiteSpace(comment))
            {
                return false;
            }

            return comment.Split(new[] { ' ', '\t', ',', ';', '.', '(', ')', '[', ']' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(word => string.Equals(word, status, StringComparison.OrdinalIgnoreCase));
        }
    }
}
