using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A product another product needs. Dependencies with the same GroupId are alternatives:
    /// any one of them satisfies the group.
    /// </summary>
    [Serializable]
    public class Dependency : ProductRelation
    {
        public Dependency(ProductListing pl, Guid productInstallGuid)
            : base(pl, productInstallGuid) { }

        public DependencyType DependencyType { get; internal set; }

        public int GroupId { get; internal set; }

        /// <summary>
        /// Whether the needed product is configured along with the dependent one.
        /// </summary>
        public ProductConfigMode RunConfiguration { get; internal set; }

        /// <summary>
        /// The needed product is installed after, not before, the dependent one.
        /// </summary>
        public bool InstallAfterDependent { get; internal set; }
    }
}
