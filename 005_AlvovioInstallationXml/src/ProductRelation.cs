using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A link from one product of a listing to another, by the other's install GUID.
    /// </summary>
    [Serializable]
    public abstract class ProductRelation
    {
        private readonly ProductListing _pl;

        protected ProductRelation(ProductListing pl, Guid productInstallGuid)
        {
            _pl = pl;
            ProductInstallGuid = productInstallGuid;
        }

        public Guid ProductInstallGuid { get; private set; }

        /// <summary>
        /// The linked product; null when the listing does not hold it.
        /// </summary>
        public Product Product
        {
            get
            {
                Product product;
                return _pl != null && _pl.Products.TryGetValue(ProductInstallGuid, out product) ? product : null;
            }
        }
    }
}
