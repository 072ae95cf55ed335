using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A product that cannot be installed together with the owning product.
    /// </summary>
    [Serializable]
    public class Incompatibility : ProductRelation
    {
        public Incompatibility(ProductListing pl, Guid productInstallGuid)
            : base(pl, productInstallGuid) { }
    }
}
