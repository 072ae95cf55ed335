using System;
using System.Collections.Generic;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// An entity of a product listing whose texts are localized. The texts are kept by
    /// property name ("Name", "Description", "AddendumText", ...).
    /// </summary>
    [Serializable]
    public abstract class LocalizedEntity
    {
        #region Private Fields

        private readonly ProductListing _pl;
        private readonly Dictionary<string, LocalizedString> _strings = new Dictionary<string, LocalizedString>(StringComparer.OrdinalIgnoreCase);

        #endregion

        #region Ctor/Dtor

        /// <summary>
        /// The listing lets the entity resolve the other entities it refers to.
        /// </summary>
        protected LocalizedEntity(ProductListing pl)
        {
            _pl = pl;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The listing this entity belongs to; null for entities built outside a listing.
        /// </summary>
        protected ProductListing ProductListing
        {
            get { return _pl; }
        }

        internal IDictionary<string, LocalizedString> Strings
        {
            get { return _strings; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The localized text of a property; an empty string (all texts null) when the listing
        /// gives none.
        /// </summary>
        public LocalizedString GetProperty(string name)
        {
            LocalizedString value;
            return _strings.TryGetValue(name, out value) ? value : new LocalizedString();
        }

        public void SetProperty(string name, LocalizedString value)
        {
            _strings[name] = value;
        }

        #endregion
    }

    /// <summary>
    /// A localized entity that can be cloned into another listing.
    /// </summary>
    [Serializable]
    public abstract class LocalizedEntity<T> : LocalizedEntity where T : LocalizedEntity<T>
    {
        protected LocalizedEntity(ProductListing pl)
            : base(pl) { }

        /// <summary>
        /// Create a copy of this entity that belongs to the given listing.
        /// </summary>
        public abstract T Clone(ProductListing pl);

        /// <summary>
        /// Give this entity new copies of the source's strings, each passed through convert.
        /// </summary>
        protected void CloneNewStrings(T source, Converter<LocalizedString, LocalizedString> convert)
        {
            foreach (KeyValuePair<string, LocalizedString> s in source.Strings)
            {
                Strings[s.Key] = convert(new LocalizedString(s.Value));
            }
        }

        /// <summary>
        /// Let this entity share the source's string objects.
        /// </summary>
        protected void CopyStrings(T source)
        {
            foreach (KeyValuePair<string, LocalizedString> s in source.Strings)
            {
                Strings[s.Key] = s.Value;
            }
        }
    }
}
