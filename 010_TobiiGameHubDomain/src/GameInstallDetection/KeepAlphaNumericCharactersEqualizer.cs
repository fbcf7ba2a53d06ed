/*
 * Normalizes a name by deleting every run of characters that are not letters or decimal digits and
 * uppercasing the rest, so "Half-Life 2" becomes "HALFLIFE2".
 */
using System.Text.RegularExpressions;

namespace Tobii.GameHub.Domain.GameInstallDetection
{
    public class KeepAlphaNumericCharactersEqualizer : IEqualizer<string>
    {
        private readonly Regex _regex;

        public KeepAlphaNumericCharactersEqualizer()
        {
            _regex = new Regex(@"[^\p{Ll}\p{Lu}\p{Lt}\p{Lo}\p{Nd}\p{Lm}]+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }

        public string Process(string input)
        {
            return _regex.Replace(input, string.Empty).ToUpper();
        }
    }
}
