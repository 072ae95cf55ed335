/*
 * Decides which optional products (language packs, documentation packs and migration wizard packs)
 * go into an installation, based on the products they require. Each check walks the available
 * products and looks up every Requires dependency through the current application context's
 * product listing manager. A dependency counts as met when the required product is selected or,
 * while installed products are considered, already installed and configured.
 * OptionalProductsAvailable only reports a status, SelectApplicableOptionalProducts changes the
 * shared selection and fills UnavailableProducts, and SelectInstalledOptionalProducts builds a
 * separate map without touching the selection. The Select flags and ConsiderInstalledProducts need
 * to be set before these are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Installation.Context;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Xml;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation
{
    class OptionalInstallsSelector
    {
        public enum AvailabilityStatus
        {            
            /// <summary>
            /// At least one matching candidate has a met requirement and is enabled.
            /// </summary>
            Applicable,
            /// <summary>
            /// No matching candidate has a met requirement, or documentation packs alone were asked
            /// for on a platform at or above the version threshold.
            /// </summary>
            NotApplicable,
            /// <summary>
            /// Candidates with a met requirement exist, but none of them is enabled.
            /// </summary>
            Unavailable
        }

        readonly IEnumerable<Product> _availableProducts;
        /// <summary>
        /// Selection shared by all methods. SelectApplicableOptionalProducts and
        /// ClearOptionalProducts change it in place, and the setter swaps it for another
        /// collection.
        /// </summary>
        ProductsCollection _selectedProducts;

        /// <summary>
        /// Defaults to true: installed and configured products are then skipped as candidates, and
        /// installed required products count as met dependencies.
        /// </summary>
        bool _considerInstalled = true;

        public OptionalInstallsSelector(IEnumerable<Product> availableProducts, ProductsCollection selectedProducts)
        {
            _availableProducts = availableProducts;
            _selectedProducts = selectedProducts;            
            UnavailableProducts = new List<Product>();
        }

        /// <summary>
        /// Used by CPW or CIW Running
        /// </summary>
        public bool IsCreatePackageWizard { get; set; }
        
        /// <summary>
        /// Set if Language packs are applicable only
        /// </summary>
        public bool SelectLanguagePacks { get; set; }

        /// <summary>
        /// Set if Documentation packs are applicable only
        /// </summary>
        public bool SelectDocumentationPacks { get; set; }

        /// <summary>
        /// Set if Migration wizard is applicable only
        /// </summary>
        public bool SelectMigrationWizard { get; set; }
        
        /// <summary>
        /// Selected products collection
        /// </summary>
        public ProductsCollection  SelectedProducts
        {
            get { return _selectedProducts; }
            set { _selectedProducts = value; }
        }

        public List<Product> UnavailableProducts { get; private set; }

        /// <summary>
        /// Consider installed products
        /// </summary>
        public bool ConsiderInstalledProducts
        {
            get { return _considerInstalled; }
            set { _considerInstalled = value; }
        }
        
        /// <summary>
        /// Only these three product types are treated as optional, both when clearing and in the
        /// cleanup after selection.
        /// </summary>
        private static bool IsOptionalComponent(Product product)
        {
            return product.ProductType == ProductType.DocPack || product.ProductType == ProductType.LangPack ||
                   product.ProductType == ProductType.MigrationWizardPack;
        }

        /// <summary>
        /// Removes every optional product from the selection, leaving other products in place.
        /// </summary>
        public void ClearOptionalProducts()
        {
            // The contents are copied to an array first, because removing from _selectedProducts
            // while enumerating it directly would invalidate the enumeration.
            var selectedProducts = new Product[_selectedProducts.Count];
            _selectedProducts.CopyTo(selectedProducts, 0);

            foreach (var product in selectedProducts)
            {
                if (IsOptionalComponent(product))
                {
                    _selectedProducts.Remove(product.ProductInstallGuid, ProductsTree.RemoveFlags.ParentProducts);
                }
            }
        }

        public AvailabilityStatus OptionalProductsAvailable(ProductType typeFlags)
        {
            // Only an exact DocPack request gets the version check; a mask that combines DocPack
            // with other types skips it and goes straight to the product scan.
            if (typeFlags == ProductType.DocPack)
            {
                if (Utils.GetPlatfromVersion(_availableProducts, true) >= new Version(8, 6, 2027, 0))
                {
                    return AvailabilityStatus.NotApplicable;
                }
            }

            // productFound marks a candidate with a met requirement, and productToInstallFound
            // marks an enabled one. The second is only ever set together with the first.
            bool productToInstallFound= false, productFound = false; 
            
            foreach (var product in _availableProducts)
            {
                // Passes when all of the product's type bits lie within typeFlags, so typeFlags
                // equal to the product's own type always matches.
                if ((typeFlags & product.ProductType) == product.ProductType)
                {
                    // When ConsiderInstalledProducts is false, every matching product is a
                    // candidate; otherwise installed and configured ones are skipped.
                    if (!ConsiderInstalledProducts || !product.InstalledAndConfigured)
                    {
                        foreach (Dependency dependency in product.Dependencies)
                        {
                            if (dependency.DependencyType == DependencyType.Requires)
                            {
                                Product dependingPlanetItem =
                                    SimApplicationContext.Current.ProductListingManager.GetProduct(dependency.ProductInstallGuid);
                                // A requirement is met by a selected product or, with
                                // ConsiderInstalledProducts, by one that is both configured and in
                                // the Installed state.
                                if (_selectedProducts.Contains(dependingPlanetItem.ProductInstallGuid) ||
                                    (ConsiderInstalledProducts && dependingPlanetItem.InstalledAndConfigured &&
                                     dependingPlanetItem.InstallState == InstallState.Installed))
                                {
                                    productFound = true;

                                    if (product.Enabled)
                                    {
                                        productToInstallFound = true;                                        
                                    }
                                }
                            }                            
                        }
                    }
                }
            }            
           
            // The order of the checks sets the precedence: no met requirement gives NotApplicable
            // before the enabled state is looked at.
            if (!productFound)
            {
                return AvailabilityStatus.NotApplicable;
            }       
            if (!productToInstallFound)
            {
                return AvailabilityStatus.Unavailable;
            }

            return AvailabilityStatus.Applicable;
        }

        /// <summary>
        /// Adds enabled optional products of the flagged types whose Requires dependency is met,
        /// and records disabled ones that carry the unavailable warning. When no Select flag is
        /// set, it only clears the list.
        /// </summary>
        public void SelectApplicableOptionalProducts()
        {
            // Cleared on every call, so the list reflects only the latest selection pass.
            UnavailableProducts.Clear();
            
            if (SelectLanguagePacks || SelectDocumentationPacks || SelectMigrationWizard)
            {
                foreach (var product in _availableProducts)
                {
                    if (!ConsiderInstalledProducts || !product.InstalledAndConfigured)
                    {
                        if ((SelectLanguagePacks && product.ProductType == ProductType.LangPack) ||
                            (SelectDocumentationPacks && product.ProductType == ProductType.DocPack) ||
                            (SelectMigrationWizard && product.ProductType == ProductType.MigrationWizardPack))
                        {
                            foreach (var dependency in product.Dependencies)
                            {
                                if (dependency.DependencyType == DependencyType.Requires)
                                {
                                    Product dependingPlanetItem =
                                        SimApplicationContext.Current.ProductListingManager.GetProduct(dependency.ProductInstallGuid);
                                    if (_selectedProducts.Contains(dependingPlanetItem.ProductInstallGuid) ||
                                        (ConsiderInstalledProducts && dependingPlanetItem.InstalledAndConfigured &&
                                         dependingPlanetItem.InstallState == InstallState.Installed))
                                    {
                                        if (product.Enabled)
                                        {                                            
                                            // The Contains check keeps a product from being added
                                            // twice when several of its Requires dependencies are
                                            // met.
                                            if (!_selectedProducts.Contains(product.ProductInstallGuid))
                                            {
                                                _selectedProducts.Add(product);
                                            }
                                        }
                                        else
                                        {
                                            // Disabled products with any other warning severity
                                            // are left out of both the selection and the list.
                                            if (product.WarningsSeverity == ProductWarningKey.WarningReason.ProductUnavailable)
                                            {
                                                UnavailableProducts.Add(product);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The ToList snapshot lets the loop remove items. It takes out optional products
                // that are installed and configured, whether they were added above or selected
                // before the call.
                foreach (var product in _selectedProducts.ToList())
                {
                    if (product.InstalledAndConfigured && IsOptionalComponent(product))
                    {
                        _selectedProducts.Remove(product, ProductsTree.RemoveFlags.ForceComponents);
                    }
                }
            }
        }

        /// <summary>
        /// Returns installed, enabled optional products of the flagged types whose required product
        /// is a key in selectedProducts and is itself installed, keyed by install GUID.
        /// ConsiderInstalledProducts is ignored here and _selectedProducts is left unchanged; with
        /// no Select flag set, the result is empty.
        /// </summary>
        internal Dictionary<Guid, Product> SelectInstalledOptionalProducts(Dictionary<Guid, Guid> selectedProducts)
        {
            var productsToReinstall = new Dictionary<Guid, Product>();

            if (!SelectLanguagePacks && !SelectDocumentationPacks && !SelectMigrationWizard)
            {
                return productsToReinstall;
            }

            foreach (var product in _availableProducts)
            {
                if (product.InstalledAndConfigured)
                {
                    if ((SelectLanguagePacks && product.ProductType == ProductType.LangPack) ||
                        (SelectDocumentationPacks && product.ProductType == ProductType.DocPack) ||
                        (SelectMigrationWizard && product.ProductType == ProductType.MigrationWizardPack))
                    {
                        foreach (var dependency in product.Dependencies)
                        {
                            if (dependency.DependencyType == DependencyType.Requires)
                            {
                                Product dependingPlanetItem =
                                    SimApplicationContext.Current.ProductListingManager.GetProduct(dependency.ProductInstallGuid);
                                // The ContainsKey guard is needed because Dictionary.Add throws on
                                // a duplicate key when one product has several matching Requires
                                // dependencies.
                                if (selectedProducts.ContainsKey(dependingPlanetItem.ProductInstallGuid) &&
                                    dependingPlanetItem.InstalledAndConfigured &&
                                    dependingPlanetItem.InstallState == InstallState.Installed &&
                                    product.Enabled &&
                                    !productsToReinstall.ContainsKey(product.ProductInstallGuid))
                                {
                                    productsToReinstall.Add(product.ProductInstallGuid, product);
                                }
                            }
                        }
                    }
                }
            }

            return productsToReinstall;
        }
    }
}
