using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A product of a listing: what it is, what it consists of (component products and
    /// packages), how it relates to other products (dependencies, supersedes, updates,
    /// incompatibilities), and its state on this machine and in the current selection
    /// (install state, warnings).
    /// </summary>
    [Serializable]
    public class Product : LocalizedEntity
    {
        #region Private Fields

        private readonly List<Dependency> _dependencies = new List<Dependency>();
        private readonly List<Supersede> _supersedes = new List<Supersede>();
        private readonly List<Update> _updates = new List<Update>();
        private readonly List<Incompatibility> _incompatibilities = new List<Incompatibility>();
        private readonly List<IProductComponentBase> _components = new List<IProductComponentBase>();
        private readonly List<Filter> _filters = new List<Filter>();
        private readonly List<InformationLink> _informationLinks = new List<InformationLink>();
        private readonly List<LicenseDefinition> _licenses = new List<LicenseDefinition>();
        private readonly List<InstallReadinessCheck> _readinessChecks = new List<InstallReadinessCheck>();
        private readonly List<Billboard> _billboards = new List<Billboard>();
        private readonly List<ManagementFeature> _managementFeatures = new List<ManagementFeature>();
        private readonly Dictionary<ProductWarningKey, string> _warnings = new Dictionary<ProductWarningKey, string>();

        #endregion

        #region Ctor/Dtor

        public Product(Guid productGuid, Guid productInstallGuid, ProductListing pl)
            : base(pl)
        {
            ProductGuid = productGuid;
            ProductInstallGuid = productInstallGuid;
            ProductType = ProductType.Standalone;
            PLArchitecture = ProcessorType.Any;
            CanRemove = true;
            Available = true;
            FIPSCompliant = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// When set, warning summaries also name the rule behind each warning.
        /// </summary>
        public static bool EnableVerboseWarnings { get; set; }

        /// <summary>GUID of the product, the same for all its versions.</summary>
        public Guid ProductGuid { get; private set; }

        /// <summary>GUID of this version of the product; the key of the listing.</summary>
        public Guid ProductInstallGuid { get; private set; }

        public string DefinitionName { get; internal set; }

        public int VersionMajor { get; internal set; }

        public int VersionMinor { get; internal set; }

        public int VersionBuild { get; internal set; }

        public string Version
        {
            get { return string.Format("{0}.{1}.{2}", VersionMajor, VersionMinor, VersionBuild); }
        }

        public Version VersionValue
        {
            get { return new Version(VersionMajor, VersionMinor, VersionBuild); }
        }

        public string Name
        {
            get { return GetProperty("Name").CurrentCultureString; }
        }

        public string Description
        {
            get { return GetProperty("Description").CurrentCultureString; }
        }

        public string NameAndVersion
        {
            get { return Name + " " + Version; }
        }

        public string ReleaseName { get; internal set; }

        public string ReleaseShortName { get; internal set; }

        /// <summary>Kind of release, e.g. "Regular_Release".</summary>
        public string ReleaseType { get; internal set; }

        public DateTime ReleasedDate { get; internal set; }

        public ProductType ProductType { get; internal set; }

        public bool IsPlatform
        {
            get { return ProductType == ProductType.Platform; }
        }

        public bool IsMigrationWizard
        {
            get { return ProductType == ProductType.MigrationWizardPack; }
        }

        /// <summary>
        /// The product updates other products of the listing.
        /// </summary>
        public bool IsUpdate
        {
            get { return _updates.Count > 0; }
        }

        public ProcessorType PLArchitecture { get; set; }

        public HierarchyAllowMode HierarchyAllowMode { get; internal set; }

        public bool CanRemove { get; internal set; }

        /// <summary>
        /// The listing offers the product for installation.
        /// </summary>
        public bool Available { get; internal set; }

        public bool FIPSCompliant { get; internal set; }

        public bool LicenseRequired { get; internal set; }

        public List<LicenseDefinition> Licenses
        {
            get { return _licenses; }
        }

        public InstallState InstallState { get; set; }

        public bool Installed
        {
            get { return InstallState == InstallState.Installed; }
        }

        public bool Configured { get; set; }

        public bool InstalledAndConfigured
        {
            get { return Installed && Configured; }
        }

        public List<Dependency> Dependencies
        {
            get { return _dependencies; }
        }

        /// <summary>
        /// The dependencies by GroupId; the members of one group are alternatives.
        /// </summary>
        public IDictionary<int, List<Dependency>> DependenciesGroups
        {
            get { return _dependencies.GroupBy(d => d.GroupId).ToDictionary(g => g.Key, g => g.ToList()); }
        }

        public List<Supersede> Supersedes
        {
            get { return _supersedes; }
        }

        /// <summary>
        /// The products of the listing that supersede this one.
        /// </summary>
        public IEnumerable<Product> SupersededBy
        {
            get { return OtherProducts(p => p.ContainsInSupersedes(ProductInstallGuid)); }
        }

        public List<Update> Updates
        {
            get { return _updates; }
        }

        /// <summary>
        /// The products of the listing that update this one.
        /// </summary>
        public IEnumerable<Product> UpdatedBy
        {
            get { return OtherProducts(p => p._updates.Any(u => u.ProductInstallGuid == ProductInstallGuid)); }
        }

        public List<Incompatibility> Incompatibilities
        {
            get { return _incompatibilities; }
        }

        public List<IProductComponentBase> ProductComponents
        {
            get { return _components; }
        }

        public List<Filter> Filters
        {
            get { return _filters; }
        }

        public List<InformationLink> InformationLinks
        {
            get { return _informationLinks; }
        }

        public List<InstallReadinessCheck> InstallReadinessChecks
        {
            get { return _readinessChecks; }
        }

        public ProductEula Eula { get; internal set; }

        public ProductIcon Icon { get; internal set; }

        public List<Billboard> Billboards
        {
            get { return _billboards; }
        }

        /// <summary>Seconds each billboard is shown; 0 leaves the default.</summary>
        public int BillboardDisplayInterval { get; internal set; }

        public List<ManagementFeature> ManagementFeatures
        {
            get { return _managementFeatures; }
        }

        /// <summary>
        /// Why the product cannot be selected now, each warning with its text.
        /// </summary>
        public Dictionary<ProductWarningKey, string> Warnings
        {
            get { return _warnings; }
        }

        /// <summary>
        /// The product can be selected: it is available and nothing warns against it.
        /// </summary>
        public bool Enabled
        {
            get { return Available && _warnings.Count == 0; }
        }

        /// <summary>
        /// The most severe reason among the warnings; ProductUnavailable for a product the
        /// listing does not offer.
        /// </summary>
        public ProductWarningKey.WarningReason WarningsSeverity
        {
            get
            {
                if (!Available)
                {
                    return ProductWarningKey.WarningReason.ProductUnavailable;
                }
                return _warnings.Keys.Select(k => k.Reason).DefaultIfEmpty(ProductWarningKey.WarningReason.None).Max();
            }
        }

        /// <summary>
        /// The warning texts, one a line.
        /// </summary>
        public string WarningsSummary
        {
            get
            {
                return string.Join(Environment.NewLine, _warnings.Select(w => EnableVerboseWarnings
                    ? string.Format("{0} ({1}: {2})", w.Value, w.Key.Reason, w.Key.WarningType)
                    : w.Value));
            }
        }

        #endregion

        #region Public Methods

        public bool ContainsInSupersedes(Guid productInstallGuid)
        {
            return _supersedes.Any(s => s.ProductInstallGuid == productInstallGuid);
        }

        public bool ContainsIncompatible(Guid productInstallGuid)
        {
            return _incompatibilities.Any(i => i.ProductInstallGuid == productInstallGuid);
        }

        public override string ToString()
        {
            return NameAndVersion;
        }

        #endregion

        #region Private Methods

        private IEnumerable<Product> OtherProducts(Func<Product, bool> predicate)
        {
            if (ProductListing == null)
            {
                return Enumerable.Empty<Product>();
            }
            return ProductListing.Products.Values.Where(predicate).ToList();
        }

        #endregion
    }
}
