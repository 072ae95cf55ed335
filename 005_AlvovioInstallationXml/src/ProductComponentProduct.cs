using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A product of the listing included in another product.
    /// </summary>
    [Serializable]
    public class ProductComponentProduct : ProductComponent
    {
        private readonly ProductListing _pl;

        public ProductComponentProduct(ProductListing pl, string definitionName, int versionMajor, int versionMinor, int versionBuild, Guid productInstallGuid)
            : base(definitionName, versionMajor, versionMinor, versionBuild, productInstallGuid)
        {
            _pl = pl;
        }

        public override ProductComponentType Type
        {
            get { return ProductComponentType.Product; }
        }

        /// <summary>
        /// The component product; throws KeyNotFoundException when the listing lacks it.
        /// </summary>
        public Product GetEntity()
        {
            return _pl.Products[ComponentGuid];
        }
    }
}
