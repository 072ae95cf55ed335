using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A package of the listing that a product installs.
    /// </summary>
    [Serializable]
    public class ProductComponentPackage : ProductComponent
    {
        private readonly ProductListing _pl;

        public ProductComponentPackage(ProductListing pl, string definitionName, int versionMajor, int versionMinor, int versionBuild, Guid packageCode)
            : base(definitionName, versionMajor, versionMinor, versionBuild, packageCode)
        {
            _pl = pl;
        }

        public override ProductComponentType Type
        {
            get { return ProductComponentType.Package; }
        }

        /// <summary>
        /// The component package; throws KeyNotFoundException when the listing lacks it.
        /// </summary>
        public virtual Package GetEntity()
        {
            return _pl.Packages[ComponentGuid];
        }
    }
}
