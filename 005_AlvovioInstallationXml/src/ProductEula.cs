using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Wraps logic for interacting with EULA.
    /// </summary>
    [Serializable]
    public class ProductEula: LocalizedEntity<ProductEula>
    {
        #region Private Fields

        private BaseEula _base;

        #endregion

        #region Ctor/Dtor

        /// <summary>
        /// Create an instance for a particular product listing.
        /// A pl is need to come back up to the global entity definitions.
        /// </summary>
        public ProductEula(ProductListing pl)
            : base(pl) { }
        #endregion

        #region Properties

        /// <summary>
        /// EULA must be based on a specific BaseEula which defines the XML layout of the EULA.
        /// </summary>
        public BaseEula BaseEula
        {
            get { return _base; }
            set { _base = value; }
        }

        public string AddendumText
        {
            get
            {
                // Resolves to the current UI culture's text at each read; nothing is cached here.
                return GetProperty("AddendumText").CurrentCultureString;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Return a string version of the EULA
        /// </summary>
        /// <returns>A string version of the EULA</returns>
        public override string ToString()
        {
            // Throws if BaseEula has not been set, since DefinitionName is read without a null
            // check.
            return "(ProductEula: Base: " + this.BaseEula.DefinitionName + ")";
        }

        #endregion

        #region Overrides of LocalizedEntity<ProductEula>

        public override ProductEula Clone(ProductListing pl)
        {
            // The clone gets its base through the target listing's CloneBaseEula, so it refers to
            // that listing's definitions rather than sharing this listing's base object.
            var clone = new ProductEula(pl) { _base = pl.CloneBaseEula( _base ) };
            // A null CloneSettings.Instance falls through to plain copying, the same as when
            // neither CreateNewProducts nor FullClone is set.
            if (CloneSettings.Instance != null &&
                (CloneSettings.Instance.CreateNewProducts || CloneSettings.Instance.FullClone))
            {
                // Each string is passed through unchanged by the identity delegate.
                clone.CloneNewStrings(this, delegate(LocalizedString s) { return s; });
            }
            else
            {
                clone.CopyStrings(this);
            }
            return clone;
        }


        #endregion
    }




}
