using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A product that the owning product updates, with the update's priority for it.
    /// </summary>
    [Serializable]
    public class Update : ProductRelation
    {
        public Update(ProductListing pl, Guid productInstallGuid)
            : base(pl, productInstallGuid) { }

        public ProductUpdatePriority UpdatePriority { get; internal set; }
    }
}
