/*
 * Container for the warnings from a localization run, serialized to XML; it starts with an empty
 * warning list.
 */
using System.Collections.Generic;

namespace Tobii.GameHub.Tools.Localization
{
    public class LocalizationReport
    {
        public List<LocalizationWarning> Warnings {get; set;}
        public LocalizationReport()
        {
            Warnings = new List<LocalizationWarning>();
        }

    }
}
