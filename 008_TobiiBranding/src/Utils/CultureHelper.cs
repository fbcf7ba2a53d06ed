using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Globalization;


namespace Tobii.Branding.Utils
{
    public class CultureHelper : ICultureHelper
    {
        private List<string> _availableCultures = new List<string>();

        public CultureHelper()
        {
        }

        public FlowDirection GetTextFlowDirectionForCulture(string cultureName)
        {
            // The _availableCultures member is never cleared. This is because we only support
            // the cultures that we shipped with.
            if (!_availableCultures.Any())
                _availableCultures =
                    CultureInfo.GetCultures(CultureTypes.AllCultures)
                        .Where(c => !string.IsNullOrWhiteSpace(c.Name) &&
                                    Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, c.Name)))
                        .Select(c => c.Name).ToList();

            // Any shipped culture folder that prefixes the name counts, so "ar-SA" passes if an
            // "ar" folder exists; unshipped cultures always get left-to-right.
            if (!_availableCultures.Any(cultureName.StartsWith))
                return FlowDirection.LeftToRight;

            // Only Arabic variants and Hebrew (Israel) are treated as right-to-left.
            if (cultureName.StartsWith("ar") || cultureName == "he-IL")
                return FlowDirection.RightToLeft;

            return FlowDirection.LeftToRight;
        }

        public bool IsOslanguageRightToLeft()
        {
            // Reads the process default once SetupApplicationLanguage has assigned it, and the
            // current UI culture before that.
            return (CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture).TextInfo.IsRightToLeft;
        }

        /// <summary>
        /// Sets the target language for the calling thread of the app. Custom language code 
        /// can be passed which forces the application to a use a culture with that language
        /// when the culture for the current thread does not exist in the OS. Should be called
        /// as early as possible as the app sets its main window on load.
        /// </summary>
        /// <param name="customLanguageCode">Language tag to use instead of OS language.</param>
        /// <returns>The current thread UI culture that is right for the application. Consult 
        /// the IsRightToLeft if a RTL layout should be used.</returns>
        public static CultureInfo SetupApplicationLanguage(string customLanguageCode = null)
        {
            if (!string.IsNullOrWhiteSpace(customLanguageCode))
            {
                // An unknown tag makes the CultureInfo constructor throw here, before any defaults
                // are changed.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(customLanguageCode);
            }

            // Both defaults take the UI culture so that threads started later format and localise
            // the same way as this one.
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentUICulture;
            CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            return Thread.CurrentThread.CurrentUICulture;
        }

        public static string AdjustFontForCertainLocalizations()
        {
            string font = null;
            string cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            var hansLanguageCodes = new HashSet<string> { "zh-Hans", "zh", "zh-CN", "zh-SG" };
            var hantLanguageCodes = new HashSet<string> { "zh-Hant", "zh-HK", "zh-MO", "zh-TW" };
            // Traditional variants are checked first, because the fallback below catches every
            // name that starts with "zh".
            if (hantLanguageCodes.Contains(cultureName))
            {
                font = "Microsoft JhengHei UI";
            }
            else if (hansLanguageCodes.Contains(cultureName) || cultureName.StartsWith("zh"))
            {
                font = "NSimSun";
            }

            if (font != null)
            {
                // Overrides the shared legacy font resource, so it needs a running Application and
                // must run before that resource is used.
                Application.Current.Resources["TobiiFontFamilyLegacy"] = new FontFamily(font);
            }

            // Null means the culture is not Chinese and the resource was left unchanged.
            return font;
        }
    }
}
