/*
 * Normalizes names by deleting every run of characters that are not Unicode letters or decimal
 * digits and upper-casing the rest, so Half-Life 2 becomes HALFLIFE2.
 */
using System.Text.RegularExpressions;

namespace Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection
{
    public class KeepAlphaNumericCharactersEqualizer : IStringEqualizer
    {
        private readonly Regex _regex;

        public KeepAlphaNumericCharactersEqualizer()
        {
            _regex = new Regex(@"[^\p{Ll}\p{Lu}\p{Lt}\p{Lo}\p{Nd}\p{Lm}]+", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        }

        public string Process(string input)
        {
            return _regex.Replace(input, string.Empty).ToUpper();
        }
    }
}
