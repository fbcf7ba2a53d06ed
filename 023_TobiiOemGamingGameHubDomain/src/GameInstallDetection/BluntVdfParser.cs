/*
 * Reads a text file and flattens it into key/value pairs, one for each line with at least two
 * tab-separated fields. Braces and nesting are dropped, so keys from different sections all
 * appear, in file order.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Tobii.Oem.Gaming.GameHub.Domain.GameInstallDetection
{
    public class BluntVdfParser
    {
        public static async Task<ICollection<KeyValuePair<string, string>>> LoadAsync(string filePath)
        {
            if (!File.Exists(filePath))
            {
                // A missing file gives null rather than an empty list, and callers test for that.
                return null;
            }

            string rawText;
            using (var file = File.Open(filePath, FileMode.Open, FileAccess.Read))
            using (var reader = new StreamReader(file))
            {
                rawText = await reader.ReadToEndAsync();
            }

            var pairs = new List<KeyValuePair<string, string>>();
            foreach (string row in rawText.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                // Empty fields are removed, so a row made of a tab, "name", two tabs and "Foo"
                // yields the pair name/Foo. Single-field rows such as section names are skipped,
                // and fields past the second are ignored.
                string[] splitted = row.Split(new[] { '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (splitted.Length > 1)
                    pairs.Add(new KeyValuePair<string, string>(splitted[0].Trim(new[] { '"' }), splitted[1].Trim(new[] { '"' })));
            }

            return pairs;
        }
    }
}
