using System;
using System.Globalization;
using System.Linq;

namespace Alvovio.Installation
{
    /// <summary>
    /// The user's culture as the installer sees it: the culture its threads run in and whether the
    /// installer's strings and language packs exist for it.
    /// </summary>
    public static class EnvironmentInfo
    {
        /// <summary>
        /// Neutral cultures the installer is translated into besides English.
        /// </summary>
        private static readonly string[] SupportedCultures = { "de", "es", "fr", "it", "ja", "ko", "pt", "ru", "zh-CHS", "zh-CHT" };

        /// <summary>
        /// The user's UI culture, given to the installer's own threads.
        /// </summary>
        public static CultureInfo Culture
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        /// <summary>
        /// The neutral culture code of the user's culture, such as "en" or "ja".
        /// </summary>
        public static string CurrentNeutralCultureCode
        {
            get
            {
                CultureInfo culture = Culture;
                while (!culture.IsNeutralCulture && !culture.Equals(CultureInfo.InvariantCulture))
                    culture = culture.Parent;
                return culture.Name;
            }
        }

        public static bool IsSupportedCulture
        {
            get
            {
                string code = CurrentNeutralCultureCode;
                return code == "en" || SupportedCultures.Any(c => c.Equals(code, StringComparison.OrdinalIgnoreCase)
                    || (c.StartsWith("zh", StringComparison.Ordinal) && code.StartsWith("zh", StringComparison.Ordinal)));
            }
        }

        public static bool IsUserCultureUSEnglish
        {
            get { return Culture.Name.Equals("en-US", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// Chinese and Japanese, whose characters do not render in the italic fonts of some controls.
        /// </summary>
        public static bool IsUserCultureSpecialCharLanguage
        {
            get
            {
                string code = CurrentNeutralCultureCode;
                return code.StartsWith("zh", StringComparison.Ordinal) || code == "ja";
            }
        }
    }
}
