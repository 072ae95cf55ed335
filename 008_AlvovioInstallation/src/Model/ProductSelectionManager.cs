/*
 * Tracks which installed products the user has picked for repair, reconfiguration or uninstall,
 * and which further installed products those picks pull in. User picks are kept in
 * _productsSelected as user-selected entries. Every pick or unpick calls RebuildSelectionList,
 * which drops all dependent entries, resets user entries to a count of one, and uses
 * DependencyWalker and ProductsTree to find what each pick takes along. Those products are
 * registered as dependent entries, and everything selected is listed in _activeProductsCollection.
 * Initialize must run before any selection call, and the filter must exist before the filter and
 * search methods are used. FinalizeSelection writes the user picks back to the wizard's uninstall
 * or repair list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Installation;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.Logging;
using Alvovio.Installation.PlatformInterface;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.Model
{
    internal class ProductSelectionManager
    {
        /// <summary>
        /// Built lazily by CreateFilterForInstalledProducts and reset to null by Initialize;
        /// GetFilteredProducts, SetSearchFilter, SetProductFilter and SelectProducts dereference it
        /// without a null check.
        /// </summary>
        private ProductFilter _productfilter;
        /// <summary>
        /// Every product currently shown as selected: user picks first, then the products they pull
        /// in. It is null until Initialize runs, which is how Initialize recognises its first call.
        /// </summary>
        private List<Product> _activeProductsCollection;

        /// <summary>
        /// Starts or resumes a selection session. The selection is discarded only on the first call
        /// or when the wizard or repair mode differs from the last call, so a repeated call in the
        /// same mode keeps earlier picks.
        /// </summary>
        internal void Initialize()
        {
            // Forces the next CreateFilterForInstalledProducts call to build a new filter from the
            // current installed list.
            _productfilter = null;

            bool isInitialSelecion = _activeProductsCollection == null;

            //from uninstall/install mode change or as a result of rebuild component list
            if ((_currentMode != DetectMode()) || isInitialSelecion)
            {
                SimWizardContext.Current.InstallManager.ComponentsToRepair.Clear(); //clear repair components list
                _productsSelected.Clear();
                // In uninstall mode the uninstall dictionary seeds the list; in other modes it is
                // copied from ComponentsToRepair after the clear above, so repair modes start with
                // an empty list.
                _activeProductsCollection = SimWizardContext.Current.CurrentWizardMode == WizardMode.Uninstall
                                                ? SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Values.ToList()
                                                : SimWizardContext.Current.InstallManager.ComponentsToRepair.ToList();
            }
                                                 
            // Recorded after the comparison above so the next call can detect a mode change.
            _currentMode = DetectMode();

            // Only the first uninstall session auto-selects, making the first product of the
            // seeded list a user pick.
            if (isInitialSelecion && SimWizardContext.Current.CurrentWizardMode == WizardMode.Uninstall)
            {
                // An empty list counts as ProductType.Product, which keeps the filtered view.
                ProductType type = _activeProductsCollection.Count == 0 ? ProductType.Product : _activeProductsCollection[0].ProductType;
                if (type == ProductType.ServerBackup || type == ProductType.ServerEndpointProtection
                    || type == ProductType.ExternalDependency)
                {
                    // For these product types GetFilteredProducts shows the unfiltered installed
                    // list instead of the filtered view.
                    _selectionModeProducts = false;
                }

                // The filter is built only on this path; callers in other modes must create it
                // before using the filter methods.
                CreateFilterForInstalledProducts();

                // Only the first seeded entry is picked. The rebuild triggered by ProductSelected
                // refills the active list from that pick and its dependents, so other seeded
                // entries remain only if that pick pulls them in.
                var selectedProductsCollection = _activeProductsCollection.ToList();
                _activeProductsCollection.Clear();
                if (selectedProductsCollection.Count > 0)
                    ProductSelected(selectedProductsCollection[0]);
            }
        }

        /// <summary>
        /// Mode at the last Initialize; it selects the removal flags in AddDependenciesToList and
        /// FinalizeSelection and the CanRemove check in IsProductSelectionEnabled.
        /// </summary>
        private ManagerMode _currentMode;
        
        private enum ManagerMode
        {
            kFullRepair,
            kMSIRepair,
            kConfigure,
            kUninstall
        }

        /// <summary>
        /// The uninstall wizard mode takes precedence over any repair mode; any repair value not
        /// listed below falls back to kFullRepair.
        /// </summary>
        private static ManagerMode DetectMode()
        {
            if (SimWizardContext.Current.CurrentWizardMode == WizardMode.Uninstall)
                return ManagerMode.kUninstall;

            switch (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode)
            {
                case RepairSelectionMode.kFullRepair:
                    return ManagerMode.kFullRepair;
                case RepairSelectionMode.kMSIRepair:
                    return ManagerMode.kMSIRepair;
                case RepairSelectionMode.kReconfigure:
                    return ManagerMode.kConfigure;
                default:
                    return ManagerMode.kFullRepair;
            }
        }
        
        /// <summary>
        /// Keeps an existing filter; otherwise it builds one over removable or update installed
        /// products, without optional packs.
        /// </summary>
        internal void CreateFilterForInstalledProducts()
        {
            if (_productfilter != null)
                return;

            _productfilter = CreateFilterForInstalledProducts(false, InstallState.Installed);
        }

        /// <summary>
        /// Reads the installed product list and keeps only products that can be removed or are
        /// updates. With selectOptional, the candidates are instead the optional products
        /// (documentation, language packs, migration wizard) that OptionalInstallsSelector picks
        /// for the installed non-update products, passed as a guid-to-guid dictionary.
        /// </summary>
        internal static ProductFilter CreateFilterForInstalledProducts(bool selectOptional, InstallState installState)
        {
            var installedProducts = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts(InstallState.Installed, true);
            if (!selectOptional)
            {
                return ProductFilter.CreateFilterForInstalled(installedProducts.Values.Where(x => x.CanRemove || x.IsUpdate).ToList());
            }

            var optionalSelector = new OptionalInstallsSelector(SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values, null)
                    {
                        SelectDocumentationPacks = true,
                        SelectLanguagePacks = true,
                        SelectMigrationWizard = true
                    }.SelectInstalledOptionalProducts(
                        installedProducts.Values.Where(a => a.ProductType != ProductType.Update).
                            ToDictionary(a => a.ProductInstallGuid, a => a.ProductInstallGuid));

            return ProductFilter.CreateFilterForInstalled(optionalSelector.Values.Where(x => x.CanRemove || x.IsUpdate).ToList());
        }

        /// <summary>
        /// The products in the current view: after the filter and search string set on
        /// _productfilter, or the whole unfiltered set once _selectionModeProducts has been turned
        /// off.
        /// </summary>
        internal ICollection<Product> GetFilteredProducts()
        {
            return _selectionModeProducts ? _productfilter.AfterAllFilters.Values
                                          : _productfilter.Unfiltered.Values;
        }

        /// <summary>
        /// The default entry comes first and is always the initial selection, followed by each
        /// category name from the listing.
        /// </summary>
        internal List<string> GetCategoryFilter(out string selection)
        {
            selection = FilterCategory.Default.Name;
            var categoriesList = new List<string> { FilterCategory.Default.Name };

            foreach (FilterCategory filterCategory in SimApplicationContext.Current.ProductListingManager.ProductListing.Filters.FilterCategories.Values)
                categoriesList.Add(filterCategory.Name);

            return categoriesList;
        }

        /// <summary>
        /// Filters of the named category, headed by the default entry in the same way as
        /// GetCategoryFilter.
        /// </summary>
        internal List<string> GetSubCategoryFilteredBy(string filteredBy)
        {
            var categoriesList = new List<string> { FilterCategory.Default.Name };

            foreach (Filter filter in SimApplicationContext.Current.ProductListingManager.ProductListing.Filters.GetFiltersByName(filteredBy))
                categoriesList.Add(filter.Name);

            return categoriesList;
        }

        /// <summary>
        /// Used before any category is chosen: it offers only the default entry, already selected.
        /// </summary>
        internal List<string> GetDefaultSubCategoryFilter(out string selection)
        {
            selection = FilterCategory.Default.Name;
            return new List<string> { FilterCategory.Default.Name };
        }

        internal void SetSearchFilter(string searchFilter)
        {
            _productfilter.SearchString = searchFilter;
        }

        /// <summary>
        /// Looks up the filter by category and type names and replaces the current filter on
        /// _productfilter.
        /// </summary>
        internal void SetProductFilter(string productFilterString, string productTypeFilterString)
        {
            _productfilter.Filter = SimApplicationContext.Current.ProductListingManager.ProductListing.Filters.GetFilterByName(productFilterString, productTypeFilterString);
        }

        /// <summary>
        /// Adds a user pick with a count of one and rebuilds. A product that already has an entry,
        /// whether user-picked or dependent, is left as it is, and no rebuild runs.
        /// </summary>
        internal void ProductSelected(Product product)
        {
            if (_productsSelected.ContainsKey(product.ProductInstallGuid))
                return;

            _productsSelected.Add(product.ProductInstallGuid,
                                  new SelectedItem
                                      {
                                          _selectionType = SelectedItem.Type.kUserSelected,
                                          _refCnt = 1
                                      });

            RebuildSelectionList();
        }

        /// <summary>
        /// Bulk selection with progress. It skips products already in the active list and those for
        /// which IsProductSelectionEnabled returns false.
        /// </summary>
        internal void SelectProducts(List<Product> products)
        {
            using (IProgress progress = Progress.GetProgress())
            {
                // Get count of potential additions
                IDictionary<Guid, Product> productsInCurrentView = _productfilter.AfterAllFilters;

                // The step count equals the products in view that are not yet in
                // _productsSelected; for example, 10 in view with 3 selected gives 7 steps.
                int diffCount = productsInCurrentView.Count - _productsSelected.Where(p => productsInCurrentView.ContainsKey(p.Key)).ToList().Count;
                progress.SetStepsCount(diffCount);

                // From here diffCount holds the previous size of _productsSelected. Each pick
                // therefore advances progress by the entries it added: itself plus any newly
                // pulled-in dependents.
                diffCount = _productsSelected.Count;

                foreach (Product product in products)
                {
                    if (IsProductSelected(product))
                        continue;

                    if (!IsProductSelectionEnabled(product))
                        continue;

                    ProductSelected(product);
                    progress.Increment(_productsSelected.Count - diffCount);
                    diffCount = _productsSelected.Count;
                }
            }
        }

        /// <summary>
        /// Bulk unselection. Passes repeat until one removes nothing, because each removal rebuilds
        /// the selection and can turn a product that was disabled, because another pick still needs
        /// it, into one that may be removed.
        /// </summary>
        internal void UnselectProducts(List<Product> products)
        {
            using (IProgress progress = Progress.GetProgress())
            {
                // One step more than the current selection count; Progress clamps its value to
                // Max, so surplus increments have no visible effect.
                int diffCount = _productsSelected.Count + 1;
                progress.SetStepsCount(diffCount);

                bool redo = true;
                while (redo)
                {
                    redo = false;
                    foreach (Product product in products)
                    {
                        if (!IsProductSelected(product))
                            continue;

                        if (!IsProductSelectionEnabled(product))
                            continue;

                        ProductUnSelected(product, false);
                        redo = true;
                        // Advances by the number of entries the removal and its rebuild took away.
                        progress.Increment(diffCount - _productsSelected.Count);
                        diffCount = _productsSelected.Count;
                    }
                }

                progress.Increment();
                RebuildSelectionList();
            }
        }

        /// <summary>
        /// Lowers the entry's count and drops the entry at zero. A missing entry is ignored, but
        /// the rebuild still runs, and it resets every remaining user pick to a count of one.
        /// </summary>
        internal void ProductUnSelected(Product product, bool rebuildDependencies = true)
        {
            SelectedItem selectedItem;
            if (_productsSelected.TryGetValue(product.ProductInstallGuid, out selectedItem))
            {
                selectedItem._refCnt--;
                if (selectedItem._refCnt <= 0)
                    _productsSelected.Remove(product.ProductInstallGuid);
            }

            RebuildSelectionList();
        }

        /// <summary>
        /// Works depth first: product components are registered before their parent's own checks,
        /// so a component is registered even when its parent is a user pick. It skips user-checked
        /// products and those the removal walk left in notSelectedComponents. Every other product
        /// joins the active list once and gets a dependent entry. If the product already has an
        /// entry, its count rises, and IsProductSelectionEnabled then returns false for it.
        /// </summary>
        private void RegisterNonUserSelectedComponents(List<Guid> userChecked, IEnumerable<Product> allComponents, ProductsCollection notSelectedComponents)
        {
            foreach (Product product in allComponents)
            {
                if (product.ProductComponents.Count > 0)
                    RegisterNonUserSelectedComponents(userChecked, product.ProductComponents.OfType<ProductComponentProduct>().Select(pc => pc.GetEntity()), notSelectedComponents);

                if (userChecked.Contains(product.ProductInstallGuid))
                    continue;

                if (notSelectedComponents != null && notSelectedComponents.Contains(product.ProductInstallGuid))
                    continue;

                if (!_activeProductsCollection.Contains(product))
                    _activeProductsCollection.Add(product);

                SelectedItem selectedItem;
                if (_productsSelected.TryGetValue(product.ProductInstallGuid, out selectedItem))
                    selectedItem._refCnt += 1;
                else
                    _productsSelected.Add(product.ProductInstallGuid,
                        new SelectedItem
                        {
                            _refCnt = 1,
                            _selectionType = SelectedItem.Type.kDependent
                        });
            }
        }

        /// <summary>
        /// Only user picks that are still installed are written out; dependents are not passed on,
        /// because the uninstall dictionary and DependencyWalker receive the picks alone.
        /// </summary>
        internal void FinalizeSelection()
        {
            Dictionary<Guid, Product> installedProducts = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts(InstallState.Installed, true);
            Dictionary<Guid, SelectedItem> userSelection = _productsSelected.Where(pair => pair.Value._selectionType == SelectedItem.Type.kUserSelected).ToDictionary(pair => pair.Key, pair => pair.Value);
            List<Product> productsSelected = new List<Product>();

            foreach (KeyValuePair<Guid, SelectedItem> pair in userSelection)
            {
                Product prod;
                if (installedProducts.TryGetValue(pair.Key, out prod))
                    productsSelected.Add(prod);
            }

            if (_currentMode == ManagerMode.kUninstall)
            {
                // The uninstall dictionary is replaced, not merged.
                SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Clear();
                foreach (Product product in productsSelected)
                    SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Add(product.ProductInstallGuid, product);
            }
            else
            {
                // MSI repair builds the repair collection without the ProductUpdates flag; full
                // repair and configure include it.
                ProductsTree.RemoveFlags flags = (_currentMode == ManagerMode.kMSIRepair
                                              ? (
                                                    ProductsTree.RemoveFlags.Components |
                                                    ProductsTree.RemoveFlags.ParentDependentProducts
                                                )
                                              : (
                                                    ProductsTree.RemoveFlags.Components |
                                                    ProductsTree.RemoveFlags.ParentDependentProducts |
                                                    ProductsTree.RemoveFlags.ProductUpdates
                                                ));

                SimWizardContext.Current.InstallManager.ComponentsToRepair = DependencyWalker.BuildComponentsToRepairCollection(productsSelected, flags);
            }
        }

        /// <summary>
        /// Works out what each user pick takes with it. Each pick is removed from a snapshot of the
        /// installed selection using mode-specific flags, and everything the removals took becomes
        /// a dependent of the picks.
        /// </summary>
        private void AddDependenciesToList(List<Product> userSelectedProducts)
        {
            // products that the user selected
            List<Guid> userSelectedProductsGuid = new List<Guid>();

            // The loop below empties this snapshot; a second fresh copy serves as the full product
            // list at the end.
            ProductsCollection installedExcludedMissingProducts = DependencyWalker.BuildComponentSelectionFromInstalledList();

            // Picks are walked in reverse list order, and the order is restored before they are
            // appended to the active list.
            userSelectedProducts.Reverse();
            // Default flags, used for kFullRepair; the other modes replace them below.
            ProductsTree.RemoveFlags flags = ProductsTree.RemoveFlags.Components;
            switch (_currentMode)
            {
                case ManagerMode.kMSIRepair:
                    flags = ProductsTree.RemoveFlags.ForceComponents | ProductsTree.RemoveFlags.ProductUpdates;
                    break;
                case ManagerMode.kUninstall:
                    flags = ProductsTree.RemoveFlags.Components | ProductsTree.RemoveFlags.ParentDependentProducts |
                            ProductsTree.RemoveFlags.ProductUpdates;
                    break;
                case ManagerMode.kConfigure:
                    flags = ProductsTree.RemoveFlags.ForceComponents | ProductsTree.RemoveFlags.ParentDependentProducts | ProductsTree.RemoveFlags.ProductUpdates;
                    break;
            }

            foreach (Product product in userSelectedProducts)
            {
                // Only picks still present in the collection count as user-checked. A pick already
                // removed along with an earlier pick is later registered as a dependent as well.
                if (installedExcludedMissingProducts.Contains(product.ProductInstallGuid))
                    userSelectedProductsGuid.Add(product.ProductInstallGuid);
                
                // no matter in what mode we are we should remove selected products from the original list temporary
                installedExcludedMissingProducts.Remove(product, flags);
                if (installedExcludedMissingProducts.Count == 0)
                    break; //if the dictionary is empty we already removed all dependencies
            }

            userSelectedProducts.Reverse();
            _activeProductsCollection.AddRange(userSelectedProducts);

            // Everything missing from installedExcludedMissingProducts was removed by some pick
            // and becomes dependent unless it is user-checked.
            RegisterNonUserSelectedComponents(userSelectedProductsGuid, DependencyWalker.BuildComponentSelectionFromInstalledList(), installedExcludedMissingProducts);
        }

        /// <summary>
        /// Maps a product install guid to its selection entry; RebuildSelectionList replaces it
        /// with a new dictionary.
        /// </summary>
        private Dictionary<Guid, SelectedItem> _productsSelected = new Dictionary<Guid, SelectedItem>();

        /// <summary>
        /// Discards all dependent entries, resets user picks to a count of one, then recomputes the
        /// dependents. Picks whose guid is no longer installed stay in _productsSelected but get no
        /// active-list entry.
        /// </summary>
        private void RebuildSelectionList()
        {
            _activeProductsCollection.Clear();
            Dictionary<Guid, Product> installedProducts = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts(InstallState.Installed, true);

            _productsSelected = _productsSelected.Where(pair =>
            {
                if (pair.Value._selectionType != SelectedItem.Type.kUserSelected)
                    return false;
                // The lambda mutates the shared SelectedItem objects, so counts raised by the
                // previous dependency registration are reset before the new one raises them again.
                pair.Value._refCnt = 1;
                return true;
            }).ToDictionary(pair => pair.Key, pair => pair.Value);

            List<Product> productsSelected = new List<Product>();

            foreach (KeyValuePair<Guid, SelectedItem> pair in _productsSelected)
            {
                Product prod;
                if (installedProducts.TryGetValue(pair.Key, out prod))
                    productsSelected.Add(prod);
            }

            AddDependenciesToList(productsSelected);
        }

        /// <summary>
        /// A product with an entry is enabled only if it is a user pick with a count of one,
        /// meaning nothing else pulls it in; dependents are disabled. A product without an entry is
        /// enabled, except in uninstall mode when it cannot be removed.
        /// </summary>
        internal bool IsProductSelectionEnabled(Product product)
        {
            SelectedItem selectedItem;

            if (_productsSelected.TryGetValue(product.ProductInstallGuid, out selectedItem))
                return selectedItem._refCnt == 1 && selectedItem._selectionType == SelectedItem.Type.kUserSelected;

            return (_currentMode != ManagerMode.kUninstall || product.CanRemove);
        }

        internal bool IsProductSelected(Product product)
        {
            // Returns false before Initialize. It checks the active list, so dependents also count
            // as selected.
            return _activeProductsCollection != null && _activeProductsCollection.Contains(product);
        }

        /// <summary>
        /// Per-guid selection record whose fields the methods above change in place.
        /// </summary>
        private class SelectedItem
        {
            public enum Type
            {
                kUserSelected,
                kDependent
            }

            /// <summary>
            /// Starts at one; each further registration by the dependency walk adds one.
            /// </summary>
            public int _refCnt;
            public Type _selectionType;
        }

        /// <summary>
        /// Set to false only in Initialize, for ServerBackup, ServerEndpointProtection and
        /// ExternalDependency uninstalls; nothing in this class sets it back to true.
        /// </summary>
        private bool _selectionModeProducts = true;
        
        /// <summary>
        /// True when anything, whether a user pick or a dependent, is shown as selected.
        /// </summary>
        internal bool IsAnyProductSelected()
        {
            return (_activeProductsCollection != null && _activeProductsCollection.Count > 0);
        }
    }
}
