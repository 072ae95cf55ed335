using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A product that the owning product replaces.
    /// </summary>
    [Serializable]
    public class Supersede : ProductRelation
    {
        public Supersede(ProductListing pl, Guid productInstallGuid)
            : base(pl, productInstallGuid) { }
    }
}
