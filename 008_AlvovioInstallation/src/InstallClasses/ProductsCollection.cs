using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using Alvovio.Installation.Context;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Logging;
using Alvovio.Installation.PlatformInterface;
using Alvovio.Installation.Xml;
using Microsoft.Win32;


namespace Alvovio.Installation.InstallClasses
{
    #region ProductsCollection Class

    /// <summary>
    /// Helper class to represent a list of products, with added support for quick filtreing.
    /// NOTE: NOT thread safe!
    /// </summary>
    public class ProductsCollection : ICollection<Product>, IReadOnlyCollection<Product>
    {
        readonly ProductsTree _tree;

        #region Public Members

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductsCollection"/> class.
        /// </summary>
        /// <param name="returnMode">The return mode.</param>
        public ProductsCollection(ProductsTree.ReturnMode returnMode = ProductsTree.ReturnMode.Normal)
        {
            // All storage and lookup is done by the tree, and the return mode fixed here applies
            // for the life of the collection.
            _tree = new ProductsTree(returnMode);
        }

        /// <summary>
        /// Gets a value indicating whether this instance contains SIM package.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance contains SIM package; otherwise, <c>false</c>.
        /// </value>
        public bool ContainsSIM => _tree.ContainsPackage(p => p.UpgradeCode == SimApplicationContext.SIMUpgradeCode);

        /// <summary>
        /// Gets a value indicating whether this instance contains NS package.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance contains NS package; otherwise, <c>false</c>.
        /// </value>
        public bool ContainsNS => _tree.ContainsPackage(p => p.UpgradeCode == SimApplicationContext.NSUpgradeCode);

        /// <summary>
        /// Gets a value indicating whether this instance contains language packs.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance contains language packs; otherwise, <c>false</c>.
        /// </value>
        public bool ContainsLanguagePacks => _tree.ContainsProduct(p => p.ProductType == ProductType.LangPack);

        /// <summary>
        /// Gets a value indicating whether this instance contains documentation packs.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance contains documentation packs; otherwise, <c>false</c>.
        /// </value>
        public bool ContainsDocumentationPacks => _tree.ContainsProduct(p => p.ProductType == ProductType.DocPack);


        /// <summary>
        /// Gets a value indicating whether this instance contains migration wizard.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance contains migration wizard; otherwise, <c>false</c>.
        /// </value>
        public bool ContainsMigrationWizard => _tree.ContainsProduct(p => p.ProductType == ProductType.MigrationWizardPack);

        /// <summary>
        /// Gets a value indicating whether this instance require license.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance require license; otherwise, <c>false</c>.
        /// </value>
        public bool RequireLicenses => _tree.ContainsProduct(p => p.LicenseRequired);

        /// <summary>
        /// Gets a value indicating whether this instance require readiness checks.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance require readiness checks; otherwise, <c>false</c>.
        /// </value>
        public bool RequireReadinessChecks => _tree.ContainsProduct(p => p.InstallReadinessChecks.Count > 0);

        /// <summary>
        /// Gets a value indicating whether this instance require feature selection.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance require feature selection; otherwise, <c>false</c>.
        /// </value>
        public bool RequireFeatureSelection => _tree.ContainsProduct(p => p.ManagementFeatures.Any(mf => mf.DefaultSetting != FeatureInstallOption.NotAvailable));

        /// <summary>
        /// Pairs a product with the dependency that led to its selection; Dependency stays null for
        /// a product chosen directly.
        /// </summary>
        public class ProductSelectionInfo
        {
            public Product Product { get; set; }
            public Dependency Dependency { get; set; }

            public ProductSelectionInfo(Product product, Dependency dependency = null)
            {
                Product = product;
                Dependency = dependency;
            }
        }

        public bool Contains(Product product)
        {
            return _tree.ContainsProduct(product.ProductInstallGuid);
        }

        public void CopyTo(Product[] array, int arrayIndex)
        {
            // Snapshots the tree's products into a new array first, so the copy reflects the tree
            // at call time; CopyTo then throws if the array is too short from arrayIndex on.
            _tree.GetProducts().ToArray().CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// The ICollection removal always takes components, parent products and dependencies along
        /// with the product; use the overload with flags for a narrower removal.
        /// </summary>
        public bool Remove(Product item) => Remove(item, ProductsTree.RemoveFlags.Components | ProductsTree.RemoveFlags.ParentProducts | ProductsTree.RemoveFlags.Dependencies);

        /// <summary>
        /// Adds the specified product.
        /// </summary>
        /// <param name="product">The product.</param>
        public void Add(Product product, Predicate<ProductSelectionInfo> filter)
        {
            // The filter is handed to the tree with each selection; a null filter is passed
            // straight through by the one-argument Add.
            _tree.AddProduct(product, filter);
            // Raised after every add, including each item of AddRange, so listeners see one event
            // per product.
            FireCollectionChanged();
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(Product item)
        {
            Add(item, null);
        }


        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            _tree.Clear();
            FireCollectionChanged();
        }

        public IEnumerator<Product> GetEnumerator()
        {
            // Each enumeration asks the tree for its products afresh, so changing the collection
            // while enumerating depends on how the tree yields them.
            return _tree.GetProducts().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _tree.GetProducts().GetEnumerator();
        }

        public int Count => _tree.ProductsCount;
        public bool IsReadOnly => false;

        /// <summary>
        /// Removes the specified product.
        /// </summary>
        /// <param name="item">The product.</param>
        /// <param name="flags">What to remove along with the product.</param>
        public bool Remove(Product item, ProductsTree.RemoveFlags flags)
        {
            // The event fires only when the tree reports that something was removed.
            if (_tree.RemoveProduct(item, flags))
            {
                FireCollectionChanged();
                return true;
            }
            return false;
        }



        /// <summary>
        /// Occurs when [collection changed].
        /// </summary>
        public event EventHandler CollectionChanged;

        /// <summary>
        /// Contains product in the product tree.
        /// </summary>
        /// <param name="productInstallGuid">The product install GUID.</param>
        public bool Contains(Guid productInstallGuid)
        {
            return _tree.ContainsProduct(productInstallGuid);
        }

        /// <summary>
        /// Contains or finds a product or a superseded product in the product tree.
        /// </summary>
        /// <param name="productInstallGuid">The product install GUID.</param>
        /// <param name="product">Product or the superseded product if found; null otherwise.</param>
        /// <returns>True if found; false otherwise.</returns>
        public bool ContainsOrSuperseded(Guid productInstallGuid, out Product product)
        {
            // Checks for the product itself first; only if it is absent does it look for a product
            // it supersedes, so a direct match always wins and product is set by whichever lookup
            // succeeded.
            return _tree.ContainsProduct(productInstallGuid, out product) || _tree.IsSuperseded(productInstallGuid, out product);

        }

        /// <summary>
        /// Contains or finds a product or a superseded product in the product tree.
        /// </summary>
        /// <param name="productInstallGuid">The product install GUID.</param>
        /// <returns>True if found; false otherwise.</returns>
        public bool ContainsOrSuperseded(Guid productInstallGuid)
        {
            return _tree.ContainsProduct(productInstallGuid) || _tree.IsSuperseded(productInstallGuid);

        }

        /// <summary>
        /// Contains and finds a product in the product tree.
        /// </summary>
        /// <param name="productInstallGuid">The product install GUID to locate</param>
        /// <param name="prod">Product with the ProductInstallGuid when search returns true; null otherwise.</param>
        /// <returns>True if found; false otherwise.</returns>
        public bool Contains(Guid productInstallGuid, out Product prod)
        {
            return _tree.ContainsProduct(productInstallGuid, out prod);

        }

        #endregion

        #region Internal Members
        public bool Contains(Package package)
        {
            return _tree.ContainsPackage(PackageKey.Key(package));
        }

        /// <summary>
        /// Removing by GUID raises CollectionChanged, like removing by Product, when something
        /// was removed.
        /// </summary>
        public bool Remove(Guid item, ProductsTree.RemoveFlags flags = ProductsTree.RemoveFlags.Components | ProductsTree.RemoveFlags.ParentProducts | ProductsTree.RemoveFlags.Dependencies)
        {
            if (_tree.RemoveProduct(item, flags))
            {
                FireCollectionChanged();
                return true;
            }
            return false;
        }

        public void AddRange(IEnumerable<Product> products)
        {
            foreach (var item in products)
                Add(item);
        }

        public void AddRange(IEnumerable<Product> products, Predicate<ProductSelectionInfo> filter)
        {
            foreach (var item in products)
                Add(item, filter);
        }


        #endregion
        #region Private Members
        /// <summary>
        /// Fires the collection changed.
        /// </summary>
        private void FireCollectionChanged()
        {
            // Handlers run synchronously on the caller's thread; the collection is not thread
            // safe, so handlers should not change it during the call.
            if (CollectionChanged != null)
                CollectionChanged(this, EventArgs.Empty);
        }

        #endregion


        /// <summary>
        /// Copies the packages into a list before wrapping, so later tree changes do not show
        /// through the returned collection.
        /// </summary>
        public IReadOnlyCollection<Package> GetPackages() => _tree.GetPackages().ToList().AsReadOnly();

        public IEnumerable<Guid> GetProductGuids() => _tree.GetProducts().Select(p => p.ProductInstallGuid);

        /// <summary>
        /// The last entry returned by GetParents is taken as the root; null when the product has no
        /// parents or is not in the tree.
        /// </summary>
        public Product GetRoot(Guid productInstallGuid) => _tree.GetParents(productInstallGuid).LastOrDefault();
        public IEnumerable<Product> GetParents(Guid productInstallGuid) => _tree.GetParents(productInstallGuid);

        /// <summary>
        /// Features shared by several products are reported once per PolicyGuid, keeping the first
        /// one met in product order, so its settings are the ones returned.
        /// </summary>
        public IEnumerable<ManagementFeature> GetFeatures() => _tree.GetProducts().SelectMany(p => p.ManagementFeatures).GroupBy(f => f.PolicyGuid, (f, g) => g.First());

        public IEnumerable<InstallReadinessCheck> GetReadinessChecks() => _tree.GetReadinessChecks();

        /// <summary>
        /// Determines whether the product specified is incompatible with any product in the tree.
        /// </summary>
        /// <returns>
        /// The incompatible product found in the tree.
        /// </returns>
        public Product IsIncompatible(Product product) => _tree.IsIncompatible(product);

        public Product GetSupersede(Product product) => _tree.GetSupersede(product);
    }
    #endregion

}
