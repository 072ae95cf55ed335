using System;
using System.Collections.Generic;
using System.Globalization;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A text of the listing in several languages: one untagged default text plus texts keyed
    /// by culture name ("de", "fr-FR", ...).
    /// </summary>
    [Serializable]
    public class LocalizedString
    {
        #region Private Fields

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Ctor/Dtor

        public LocalizedString() { }

        /// <summary>
        /// Create a string holding only the default text.
        /// </summary>
        public LocalizedString(string defaultText)
        {
            _texts[string.Empty] = defaultText;
        }

        /// <summary>
        /// Create an independent copy of another string's texts.
        /// </summary>
        internal LocalizedString(LocalizedString source)
        {
            foreach (KeyValuePair<string, string> text in source._texts)
            {
                _texts[text.Key] = text.Value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The text for the current UI culture, else for its neutral culture, else the default.
        /// </summary>
        public string CurrentCultureString
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                string text;
                if (_texts.TryGetValue(culture.Name, out text) ||
                    _texts.TryGetValue(culture.TwoLetterISOLanguageName, out text))
                {
                    return text;
                }
                return GetString(Language.kDefault);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The text in the given language; null when the listing gives none.
        /// </summary>
        public string GetString(Language language)
        {
            // kDefault, the only language named, is the untagged text.
            string text;
            return _texts.TryGetValue(string.Empty, out text) ? text : null;
        }

        /// <summary>
        /// Set the text for a culture name; an empty name sets the default text.
        /// </summary>
        internal void SetString(string cultureName, string text)
        {
            _texts[cultureName ?? string.Empty] = text;
        }

        #endregion
    }
}
