/*
 * Orders supported applications by title for display. Titles are compared case-insensitively in
 * the current culture after two adjustments: two helper tools are mapped to the empty string, and
 * a leading "The " is dropped, so "The Division" sorts under D. The non-generic wrapper applies
 * this to ISupportedApplication objects.
 */
namespace Tobii.Oem.Gaming.InfiniteScreen.Gui.ViewModels.Helpers
{
    using System.Collections;
    using System.Collections.Generic;

    using Tobii.Oem.Gaming.GameHub.Domain.Interfaces;

    public class SupportedApplicationComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            var xCompare = Prepare(x);
            var yCompare = Prepare(y);

            return string.Compare(xCompare, yCompare, System.StringComparison.CurrentCultureIgnoreCase);
        }

        private string Prepare(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                // An empty string sorts before any non-empty title, so these two tools come first.
                if (data == "FreePIE" || data == "VJoy Monitor")
                {
                    return string.Empty;
                }
                if (data.StartsWith("The "))
                {
                    return data.Substring(4);
                }
            }

            // Null and empty input pass through unchanged; string.Compare places null before any
            // string.
            return data;
        }
    }

    public class SupportedApplicationTitleComparer : IComparer
    {
        private readonly SupportedApplicationComparer _innerComparer = new SupportedApplicationComparer();

        public int Compare(object x, object y)
        {
            var isx = x as ISupportedApplication;
            var isy = y as ISupportedApplication;
            if (isx != null && isy != null)
            {
                return _innerComparer.Compare(isx.Title, isy.Title);
            }

            // Also thrown when either argument is null.
            throw new System.ArgumentException("Argument must implement ISupportedApplication");
        }
    }
}
