using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace IxvoVel.Helpers
{
    /// <summary>
    /// Maps the two supported language codes, "el" and "en", to cultures. Greek is the starting
    /// culture.
    /// </summary>
    public static class CultureHelper
    {
        // A mapping from culture-name to culture-info
        public static Dictionary<string, CultureInfo> Languages = new Dictionary<string, CultureInfo> {
            { "el", new CultureInfo("el-GR") },
            { "en", new CultureInfo("en-US") }
    };

    // Helper properties to store the current culture-(info | name)
    public static CultureInfo CurrentCulture = Languages["el"];
        /// <summary>
        /// SetLocale changes only CurrentCulture and the resource culture; CurrentUiCulture keeps
        /// its initial value.
        /// </summary>
        public static CultureInfo CurrentUiCulture = Languages["el"];       

    /**
   * Helper method to set the current locale to the given culture-name.
   **/
    public static void SetLocale(string language = "")
    {
        // A null or empty language falls back to Greek.
        if (string.IsNullOrEmpty(language))
        {
            CurrentCulture = Languages["el"];
            Resx.AppResources.Culture = CurrentCulture; //set the RESX for resource localization          
        }
        else
        {
            // Only "el" and "en" are keys; any other code throws KeyNotFoundException.
            CurrentCulture = Languages[language];
            Resx.AppResources.Culture = CurrentCulture; //set the RESX for resource localization                
        }
    }

    public static int GetCurrentLocale()
    {
        // CultureInfo has no == overload, so this compares references. It matches because
        // CurrentCulture is always taken from Languages.
        if (CurrentCulture == Languages["el"])
        {
            return 1;
        }
        if (CurrentCulture == Languages["en"])
        {
            return 2;
        }
        // Any unmatched culture reports 1, the same as Greek. For example, Greek gives 1 and
        // English gives 2.
        return 1;
    }

}
}
