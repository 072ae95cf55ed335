/*
 * Works out the knock-on effects of selecting or deselecting a product. It resolves dependency
 * groups into concrete products to add, finds selected products that must go when another is
 * removed, and marks products as included or incompatible through ProductFilter warnings. It never
 * edits the selection directly. Instead it raises ItemAdd, ItemRemove, ItemEnable, ItemDisable or
 * ItemSetAdd and leaves the change to subscribers. It keeps re-reading the selected and available
 * collections it was given, so a subscriber that updates the selected collection changes what
 * later checks in the same call see. Product, dependency and component trees are walked
 * recursively, with further products looked up through the context's ProductListingManager.
 */
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Alvovio.Installation
{
    internal class DependencyHandler
    {
        /// <summary>
        /// Raised with one product GUID per removal request. When nothing is subscribed the request
        /// has no effect, as with the other events here.
        /// </summary>
        public event EventHandler<DependencyItemEventArgs> ItemRemove;
        public event EventHandler<DependencyItemEventArgs> ItemAdd;
        public event EventHandler<DependencyItemEventArgs> ItemEnable;
        public event EventHandler<DependencyItemEventArgs> ItemDisable;
        /// <summary>
        /// Raised once by AddDependencies with the whole resolved set, the requested product last.
        /// While it has a subscriber, ItemAdd is not raised for that set.
        /// </summary>
        public event EventHandler<DependencyItemEventArgs> ItemSetAdd;

        /// <summary>
        /// Defaults to true, so dependency groups already satisfied by an installed product are
        /// skipped unless a caller turns this off.
        /// </summary>
        private bool _considerInstalledDependencies = true;
        /// <summary>
        /// Held by reference and enumerated afresh on every check, so changes that event
        /// subscribers make to the underlying collections are seen by later steps.
        /// </summary>
        private readonly IEnumerable<Product> _selectedProducts;
        private readonly IEnumerable<Product> _availableProducts;

        public DependencyHandler(IEnumerable<Product> selectedProds, IEnumerable<Product> availableProducts, bool autoSelectLatestGroupDependency)
        {
            _selectedProducts = selectedProds;
            _availableProducts = availableProducts;
            AutoSelectLatestDependencyInGroup = autoSelectLatestGroupDependency;
        }


        /// <summary>
        /// When true and AutoSelectLatestDependencyInGroup is on, optional entries are dropped from
        /// a dependency group that also holds a required entry, before the group is narrowed to one
        /// product.
        /// </summary>
        internal bool IgnoreImpliciteDependencies { get; set; }

        //Should installed dependencies be taken into account? 
        public bool ConsiderInstalledDependencies
        {
            get { return _considerInstalledDependencies; }
            set { _considerInstalledDependencies = value; }
        }

        /// <summary>
        /// Chooses how a group with several entries is narrowed to one product: true picks the
        /// highest version of any entry, false the highest version among required entries only.
        /// </summary>
        public bool AutoSelectLatestDependencyInGroup { get; set; }

        //GENERAL CHECKING ROUTINES
        //Enable Included Products
        public void EnableIncludedProducts(Product productToRemove)
        {
            DisableSelectionOfIncludedProducts(productToRemove, false);
        }

        //DisableIncludedProducts
        public void DisableIncludedProducts(Product productToAdd)
        {
            DisableSelectionOfIncludedProducts(productToAdd, true);
        }

        //DisableSpecificIncompatibleProducts - add product
        public void DisableIncompatibleProducts(Product productToAdd)
        {
            DisableSelectionOfIncompatibleWithSelectedProduct(productToAdd, true);
        }

        //Enable SpecificIncompatibleProducts - remove product
        public void EnableIncompatibleProducts(Product productToRemove)
        {
            DisableSelectionOfIncompatibleWithSelectedProduct(productToRemove, false);
        }

        //check for incompatible on installed
        public bool CheckCompatibilityOfSelectedWithInstalledProducts()
        {
            return CheckCompatibilityWithInstalledProducts();
        }

        internal void DisableSelectionOfIncompatibleWithInstalledProducts()
        {
            // Only products whose InstallState is Installed contribute, so other entries in the
            // installed list leave no incompatibility warnings.
            foreach (Product product in Context.SimApplicationContext.Current.ProductListingManager.GetInstalledProducts().Values)
            {
                if (product.InstallState == InstallState.www_alvovio_com__2006__productml__InstallStatetype_Installed)
                {
                    DisableMyIncompatibleProducts(product, true, "installed");
                }
            }
        }

        private static bool CheckCompatibilityWithInstalledProducts()
        {
            return true;
        }

        //used by disableIncompatibleProducts(Add) and disableSpecificIncompatibleProducts(Remove)
        private void DisableMyIncompatibleProducts(Product productMe, bool disable, string reason)
        {
            //add the incompatibilities from our components
            IEnumerable<Product> components = productMe.ProductComponents.OfType<ProductComponentProduct>().Select(pcp => pcp.GetEntity());
            // Components are handled first and recursively, so an incompatibility declared
            // anywhere in the component tree is recorded against the component that declares it.
            foreach (Product child in components)
            {
                DisableMyIncompatibleProducts(child, disable, reason);
            }

            //if product is incompatible with me
            //determine if the disable is necessary
            //scan through the selected products to see 
            //if the selected product I'm incompatible with (or its orig is in) is being supplanted
            //THIS IS DONE IN A 2 STEP PROCESS, FIRST GRABBING THE 
            //INCOMPAT PRODUCT ORIG AND THEN 
            //CHECKING ALL SELECTED PRODUCTS TO SEE IF ANYTHING SUPPLANTS THE INCOMPAT PRODUCT ORIG
            foreach (Incompatibility incompat in productMe.Incompatibilities)
            {
                // Reset for each incompatibility, so a supplanting product found for one entry
                // does not excuse the next.
                bool foundSupplant = false;
                Product productMeIncompatibleWith = incompat.Product;
                if (productMeIncompatibleWith != null) //this can happen when importing a selections.xml file and learning that something I'm incompat with has been removed from the list
                {
                    foreach (Product productX in _selectedProducts)
                    {
                        // A selected product that DependencyWalker reports as superseding
                        // productMe, and that is itself compatible with the conflicting product,
                        // lifts the conflict; only when no selected product qualifies is the
                        // warning touched.
                        if (DependencyWalker.ProductSupersedesMe(productMe, productX))
                        {
                            if (!DependencyWalker.ProductsAreIncompatible(productX, productMeIncompatibleWith))
                            {
                                foundSupplant = true;
                            }
                        }
                    }
                    if (foundSupplant == false)
                    {
                        // The disable flag is passed through unchanged, so the same walk sets the
                        // warning when adding a product and clears it when removing one.
                        ProductFilter.SetIncompatibleWarning(productMe, disable, productMeIncompatibleWith);
                    }
                }
            }
        }

        //used by disableIncompatibleProducts and disableSpecificIncompatibleProducts
        private void DisableProductsIncompatibleWithoutMe(Product productMe, bool disable)
        {
            //one of the incompatibles is already installed or selected
            string foundIncompatible = string.Empty;
            // For every product that productMe supersedes, each of that product's
            // incompatibilities is checked, and productMe gets the warning when the superseded
            // product is installed or selected and no selected product supplants productMe.
            foreach (Supersede supersedes in productMe.Supersedes)
            {
                bool foundSupplant = false;
                Product productMeSupersedes = Context.SimApplicationContext.Current.ProductListingManager.GetProduct(supersedes.ProductInstallGuid);
                foreach (Incompatibility incompat in productMeSupersedes.Incompatibilities)
                {
                    foundSupplant = false;
                    Product productMeSupersedesIncompatibleWith = null;
                    // A failed lookup of the incompatible product is logged as a warning and that
                    // incompatibility is skipped, while the loop continues with the next one.
                    try
                    {
                        productMeSupersedesIncompatibleWith = Context.SimApplicationContext.Current.ProductListingManager.GetProduct(incompat.ProductInstallGuid);
                    }
                    catch (Exception ex)
                    {
                        LogActivity.ReportWarning(ex.Message);
                    }
                    if (productMeSupersedesIncompatibleWith != null)
                    {
                        if (productMeSupersedesIncompatibleWith != productMe) //prevent comparison against itself
                        {
                            //first determine if the incompatible product will be disabled...
                            foreach (Product productX in _selectedProducts)
                            {
                                if (DependencyWalker.ProductSupersedesMe(productMe, productX))
                                {
                                    // The incompatible product itself never counts as the
                                    // supplanting product, even if it supersedes productMe.
                                    if (productX != productMeSupersedesIncompatibleWith)
                                    {
                                        if (!DependencyWalker.ProductsAreIncompatible(productX, productMeSupersedesIncompatibleWith))
                                        {
                                            foundSupplant = true;
                                        }
                                    }
                                }
                            }
                            if (foundSupplant == false)
                            {
                                //determine why we are being disabled...
                                if (productMeSupersedes.Installed)
                                {
                                    // The string works only as a flag: any non-empty value
                                    // triggers the warning below, and an installed superseded
                                    // product sets it without scanning the selection.
                                    foundIncompatible = "installed";
                                }
                                else
                                {
                                    foreach (Product productX in _selectedProducts)
                                    {
                                        // Membership in the selection is tested by install GUID.
                                        if (productX.ProductInstallGuid == productMeSupersedes.ProductInstallGuid)
                                        {
                                            foundIncompatible = "selected";
                                            break;
                                        }
                                    }
                                }
                                //do the actual disable...
                                if (foundIncompatible != string.Empty)
                                {
                                    ProductFilter.SetIncompatibleWarning(productMe, disable, productMeSupersedesIncompatibleWith);
                                    // Cleared so the next incompatibility of this superseded
                                    // product is judged on its own.
                                    foundIncompatible = string.Empty;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void DisableSelectionOfIncompatibleWithSelectedProduct(Product product, bool disable)
        {
            // The wait cursor is shown during both walks, and the previous cursor is restored in
            // finally even if a walk throws.
            Cursor cachCur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // productMe's own incompatibilities are handled first, then those inherited from
                // products it supersedes, both with the same disable flag.
                DisableMyIncompatibleProducts(product, disable, "selected");
                DisableProductsIncompatibleWithoutMe(product, disable);
            }
            finally
            {
                Cursor.Current = cachCur;
            }
        }

        private void DisableSelectionOfIncludedProducts(Product product, bool disable)
        {
            IEnumerable<Product> components = product.ProductComponents.OfType<ProductComponentProduct>().Select(pcp => pcp.GetEntity());
            foreach (var comp in components)
            {
                if (disable)
                {
                    // When disabling, components that already carry a Required-level warning are
                    // left alone. Enabling needs only Available, so it also reaches components
                    // that the disable branch skipped.
                    if (comp.Available && comp.WarningsSeverity < ProductWarningKey.WarningReason.Required)
                    {
                        // The warning is recorded on the parent product with the component as
                        // argument, and ItemDisable tells subscribers which component GUID is
                        // affected.
                        ProductFilter.SetIncludedWarning(product, true, comp);
                        if (ItemDisable != null)
                        {
                            ItemDisable(this, new DependencyItemEventArgs(comp.ProductInstallGuid));
                        }
                    }
                }
                else //enable it
                {
                    if (comp.Available)
                    {
                        ProductFilter.SetIncludedWarning(product, false, comp);
                        if (ItemEnable != null)
                        {
                            ItemEnable(this, new DependencyItemEventArgs(comp.ProductInstallGuid));
                        }
                    }
                }
                // Recursion passes comp as the new parent and runs whether or not this component
                // changed, so nested components get their warning against their direct parent, not
                // the root.
                DisableSelectionOfIncludedProducts(comp, disable);
            }
        }

        /// <summary>
        /// Raises ItemRemove for each selected product that depends on productRequestedForRemoval
        /// through its dependency or component trees. It then does the same for each selected
        /// variant product that is a component of a cleared product and of no other selected
        /// product. The only return is true.
        /// </summary>
        public bool ClearDependents(Product productRequestedForRemoval)
        {
            // Keyed by install GUID, so a duplicate GUID in the selection makes Dictionary.Add
            // throw ArgumentException. The loop runs over this snapshot, so subscribers that edit
            // the selection during ItemRemove do not disturb it.
            Dictionary<Guid, Product> initialSelectedProducts = new Dictionary<Guid, Product>();
            foreach (Product p in _selectedProducts)
            {
                initialSelectedProducts.Add(p.ProductInstallGuid, p);
            }

            Dictionary<Guid, Product> productsToClear = new Dictionary<Guid, Product>();
            //First check those products that depend upon the root to be cleared,
            //but still may remain because of other dependencies
            foreach (Product productX in initialSelectedProducts.Values)
            {
                if (productRequestedForRemoval.ProductInstallGuid != productX.ProductInstallGuid)
                {
                    // IsDependent looks for a dependency group of productX that contains the
                    // removed product and, per IsOnlySelectedOrInstalledDependent, has no selected
                    // entry. It searches nested dependencies and components too.
                    if (IsDependent(productX, productRequestedForRemoval))
                    {
                        RemoveItem(productX.ProductInstallGuid);
                        // Collected so the variant pass below can also drop variant components of
                        // these products.
                        productsToClear.Add(productX.ProductInstallGuid, productX);
                    }
                }
            }

            //remove of variant components of products being cleared
            productsToClear.Add(productRequestedForRemoval.ProductInstallGuid, productRequestedForRemoval);

            //recompute now
            initialSelectedProducts.Clear();
            // Rebuilt from the live selection, so products already removed by ItemRemove
            // subscribers in the first pass are no longer considered.
            foreach (Product p in _selectedProducts)
            {
                initialSelectedProducts.Add(p.ProductInstallGuid, p);
            }

            foreach (Product productX in initialSelectedProducts.Values)
            {
                // Only variant products are candidates in this pass; other kinds of component stay
                // selected.
                if (productX.ProductType == ProductType.www_alvovio_com__2006__productml__ProductTypeType_Variant)
                {
                    foreach (Product clearMe in productsToClear.Values)
                    {
                        if (Dependencies.IsComponentOfProduct(productX, clearMe))
                        {
                            //make sure no other product will be cleared out that needs this component
                            bool foundTreeDependency = false;

                            //first check to see if this is a tree dependency
                            foreach (Product otherProduct in initialSelectedProducts.Values)
                            {
                                if (otherProduct.ProductInstallGuid != productX.ProductInstallGuid)
                                {
                                    // A variant that is also a component of any other selected
                                    // product is kept; the first such product is enough, hence the
                                    // break.
                                    if (Dependencies.IsComponentOfProduct(productX, otherProduct))
                                    {
                                        foundTreeDependency = true;
                                        break;
                                    }
                                }
                            }
                            //second check for a product to depend also 
                            if (foundTreeDependency == false)
                            {
                                //only will remove from selected list if noone depends upon it via any branch
                                RemoveItem(productX.ProductInstallGuid);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when any group entry is selected directly by install GUID, or appears anywhere
        /// below a selected product's components. Example: for group {A, B} with a selected suite
        /// whose component C itself lists B as a component, the component search returns true.
        /// </summary>
        private bool AnyDependencySelected(IEnumerable<Dependency> @group)
        {
            foreach (Dependency dependency in @group)
            {
                foreach (Product product in _selectedProducts)
                {
                    if (product.ProductInstallGuid == dependency.ProductInstallGuid)
                        return true;
                }

                foreach (Product product in _selectedProducts)
                {
                    if (CheckSubproductsForDependency(dependency, product))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Component entries are matched by GUID, then re-resolved through _availableProducts so
        /// their own components are searched as well. A component with no match in
        /// _availableProducts ends its branch.
        /// </summary>
        private bool CheckSubproductsForDependency(Dependency dependency, Product product)
        {
            IEnumerable<Product> components = product.ProductComponents.OfType<ProductComponentProduct>().Select(pcp => pcp.GetEntity());
            foreach (var comp in components)
            {
                if (comp.ProductInstallGuid == dependency.ProductInstallGuid)
                    return true;
                
                if (_availableProducts.Where(prod => prod.ProductInstallGuid == comp.ProductInstallGuid).
                                            Any(prod => CheckSubproductsForDependency(dependency, prod)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string when the GUID belongs to an available product without a
        /// Required-level warning. Otherwise it returns that product's NameAndVersion from
        /// ProductListingManager plus a newline, which callers use both as message text and as a
        /// disabled flag. An available product that carries a Required warning counts as disabled.
        /// </summary>
        private string DetectDisabledDependencies(Guid productInstallGuid)
        {
            string dependencyInfo = string.Empty;
            bool foundProduct = false;
            foreach (Product product in _availableProducts)
            {
                if (productInstallGuid == product.ProductInstallGuid && product.WarningsSeverity != ProductWarningKey.WarningReason.Required)
                {
                    foundProduct = true;
                    break;
                }
            }
            if (!foundProduct)
            {
                Product p = Context.SimApplicationContext.Current.ProductListingManager.GetProduct(productInstallGuid);
                // get package name of the missing dependency
                dependencyInfo = dependencyInfo + p.NameAndVersion + "\n";
            }
            return dependencyInfo;
        }

        /// <summary>
        /// True only when itemGuid is an entry of the group and no entry of the group is selected.
        /// While installed products are considered, Dependencies.IsOnlyInstalledDependentInGroup
        /// must agree too. The ref parameter is not reassigned here.
        /// </summary>
        private bool IsOnlySelectedOrInstalledDependent(Guid itemGuid, ref List<Dependency> group)
        {
            if (!group.Any(d => d.ProductInstallGuid == itemGuid))
            {
                return false;
            }
            if (_considerInstalledDependencies)
            {
                //doesn't select the product (b/c it's already installed)
                if (!Dependencies.IsOnlyInstalledDependentInGroup(itemGuid, group))
                {
                    return false;
                }
            }
            if (AnyDependencySelected(group))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves the product's dependencies into a GUID list and filters it. On failure it
        /// raises ItemRemove for the product itself; on success it raises ItemSetAdd once, or
        /// ItemAdd per GUID, for the survivors.
        /// </summary>
        public void AddDependencies(Product product)
        {
            var dependencyGuidList = new List<Guid>();
            bool success = DetermineDependencies(product, product, dependencyGuidList);
            if(success)
            {
                // A failed post-process means some dependency is unusable. The requested product
                // is withdrawn after the user has been shown the message.
                if (!PostProcessDependenciesList(product, ref dependencyGuidList))
                {
                    RemoveItem(product.ProductInstallGuid);
                }
                else
                {
                    // Good list, lets add all of the items
                    if (dependencyGuidList.Count > 0)
                    {
                        // With a set subscriber, the product's own GUID is appended to the local
                        // list, so the subscriber receives the whole change at once.
                        if (ItemSetAdd != null)
                        {
                            dependencyGuidList.Add(product.ProductInstallGuid);
                            ItemSetAdd(this, new DependencyItemEventArgs(dependencyGuidList));
                        }
                        else
                        {
                            // Without a set subscriber only the dependencies are announced, not
                            // the product itself.
                            foreach (Guid dependentGuid in dependencyGuidList)
                            {
                                AddItem(dependentGuid);
                            }
                        }
                    }
                }
            }
            else
            {
                RemoveItem(product.ProductInstallGuid);
            }
        }

        /// <summary>
        /// Replaces the GUID list in place with what remains after superseded entries are removed.
        /// It then rejects the whole add if any remaining entry is unavailable or carries a
        /// Required-level warning. An empty list returns true without any message.
        /// </summary>
        private bool PostProcessDependenciesList(Product productToAdd, ref List<Guid> dependencyGuidList)
        {
            if (dependencyGuidList.Count > 0)
            {
                //exchange GUIDs with actual products
                ProductsCollection l = new ProductsCollection(ProductsTree.ReturnMode.Normal);
                foreach (Guid guid in dependencyGuidList)
                {
                    // Only GUIDs found in _availableProducts are kept; others drop out before the
                    // disabled check below.
                    Product p = GetProductByInstallGuid(guid);
                    if (p != null)
                        l.Add(p);
                }
                //find and remove superseded dependencies
                SupersededComponentsCleaner supersededComponentsCleaner = new SupersededComponentsCleaner();
                supersededComponentsCleaner.Components = l;
                ProductsCollection theRestComponents = supersededComponentsCleaner.RemoveSupersededComponents();
                //convert back to GUIDs
                dependencyGuidList.Clear();
                foreach (Product p in theRestComponents)
                {
                    if (p != null)
                    {
                        dependencyGuidList.Add(p.ProductInstallGuid);
                    }
                }

                string dependencyInfo = string.Empty;
                foreach (Guid guid in dependencyGuidList)
                {
                    // look through our newly selected items to see if any are disabled for some reason
                    string s = DetectDisabledDependencies(guid);
                    // Each unusable dependency raises ItemRemove, and all of their names are
                    // gathered, so the user sees every one in a single message rather than only
                    // the first.
                    if (!string.IsNullOrEmpty(s))
                    {
                        RemoveItem(guid);
                    }
                    dependencyInfo += s;
                }

                if (!string.IsNullOrEmpty(dependencyInfo))
                {
                    // The names are wrapped in blank lines and passed as the second format
                    // argument of UIStrings.Cannot_Find_Dependency, after the requested product's
                    // NameAndVersion.
                    dependencyInfo = "\n\n" + dependencyInfo + "\n";
                    Context.SimApplicationContext.Current.PromptUser(
                        MessageBoxSIM.Create(String.Format(UIStrings.Cannot_Find_Dependency, productToAdd.NameAndVersion,
                                             dependencyInfo),
                                             SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    // we could not process all of the dependencies
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Both raising helpers test for a null delegate, so with no handlers attached a request is
        /// simply dropped.
        /// </summary>
        private void RemoveItem(Guid productGuid)
        {
            if (ItemRemove != null)
            {
                ItemRemove(this, new DependencyItemEventArgs(productGuid));
            }
        }
        private void AddItem(Guid productGuid)
        {
            if (ItemAdd != null)
            {
                ItemAdd(this, new DependencyItemEventArgs(productGuid));
            }
        }

        /// <summary>
        /// Searches the first product's dependency groups, the dependencies of every group entry
        /// and its components recursively. It stops at the first group where
        /// IsOnlySelectedOrInstalledDependent holds for the second product.
        /// </summary>
        private bool IsDependent(Product productThatMayDepend, Product productThatMayBeDependedUpon)
        {
            var dependsMeListForProductX = new List<Dependency>();
            foreach (Dependency d in productThatMayDepend.Dependencies)
            {
                dependsMeListForProductX.Add(d);
            }
            // The loop ends only if GetDependencyGroup shrinks the list through its ref argument,
            // taking one group per pass.
            while (dependsMeListForProductX.Count > 0)
            {
                List<Dependency> group = Dependencies.GetDependencyGroup(ref dependsMeListForProductX);
                if (IsOnlySelectedOrInstalledDependent(productThatMayBeDependedUpon.ProductInstallGuid, ref group))
                {
                    return true;
                }
                foreach (Dependency dependency in group)
                {
                    //determine if this guy is dependent upongoggles and add his dependencies to the list too
                    Product productGuyIWantedToInstall = Context.SimApplicationContext.Current.ProductListingManager.GetProduct(dependency.ProductInstallGuid);
                    // Every entry of a group is explored, not only the one that would be chosen,
                    // so a dependency reached through any alternative counts.
                    if (IsDependent(productGuyIWantedToInstall, productThatMayBeDependedUpon))
                    {
                        return true;
                    }
                }
            }

            IEnumerable<Product> components = productThatMayDepend.ProductComponents.OfType<ProductComponentProduct>().Select(pcp => pcp.GetEntity());
            foreach (var comp in components)
            {
                if(IsDependent(comp, productThatMayBeDependedUpon))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether any group entry was already picked earlier in this resolution, so that
        /// group is not resolved a second time.
        /// </summary>
        private static bool AnyDependencyInList(List<Dependency> dependenciesGroup, IEnumerable<Guid> guidList)
        {
            foreach (Guid guid in guidList)
            {
                foreach (Dependency _dependency in dependenciesGroup)
                {
                    if (_dependency.ProductInstallGuid.Equals(guid))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search of _availableProducts that returns null when absent;
        /// PostProcessDependenciesList then drops that GUID.
        /// </summary>
        private Product GetProductByInstallGuid(Guid installGuid)
        {
            foreach (Product product in _availableProducts)
            {
                if (product.ProductInstallGuid == installGuid)
                    return product;
            }
            return null;
        }

        /// <summary>
        /// Depth-first resolution. Each dependency group of productToAdd that is not satisfied by
        /// an installed product (when considered), a selected product or an earlier pick gets one
        /// entry chosen, recorded and resolved in turn. The product's components are handled
        /// afterwards. originallyRequestedProduct is passed through unchanged.
        /// </summary>
        private bool DetermineDependencies(Product originallyRequestedProduct, Product productToAdd, List<Guid> dependencyGuidList)
        {
            var dependsList = new List<Dependency>();
            foreach (Dependency d in productToAdd.Dependencies)
            {
                dependsList.Add(d);
            }

            while (dependsList.Count > 0)
            {
                List<Dependency> group = Dependencies.GetDependencyGroup(ref dependsList);

                // With installed products considered, a group holding any installed entry is
                // skipped entirely; with them ignored, every group is resolved.
                if (!_considerInstalledDependencies || !Dependencies.AnyDependencyInGroupInstalled(group))
                {
                    if (!AnyDependencySelected(group) && !AnyDependencyInList(group, dependencyGuidList))
                    {
                        Guid selectedGuid;
                        //try to reduce the size of the group by eliminating dependencies if another item in the group supersedes something
                        //in that list
                        //this affects AutoSelectLatestDependencyInGroup == false (i.e. SIL)

                        if (group.Count > 1)
                        {
                            //eliminate auto optional dependencies that supersede others if there are other required dependencies available in the group
                            //optional dependencies should only apply in this step when merging software
                            if (AutoSelectLatestDependencyInGroup)
                            {
                                // Reached only when AutoSelectLatestDependencyInGroup is on.
                                // requiredItemsPresent decides whether optional entries may be
                                // discarded.
                                bool requiredItemsPresent = false;
                                // The loops iterate over this copy because they remove entries
                                // from group, which would break an enumerator over group itself.
                                var groupCopy = new List<Dependency>();
                                foreach (Dependency item in group)
                                {
                                    if (item.DependencyType == DependencyType.Required)
                                        requiredItemsPresent = true;

                                    groupCopy.Add(item);
                                }

                                foreach (Dependency depX in groupCopy)
                                {
                                    // Example: for group {R required, O optional} with
                                    // IgnoreImpliciteDependencies on, O is removed here and
                                    // skipped as depY, leaving R alone in the group.
                                    if (depX.DependencyType == DependencyType.Optional && IgnoreImpliciteDependencies && requiredItemsPresent) 
                                    {
                                        group.Remove(depX);
                                    }
                                    else
                                    {
                                        foreach (Dependency depY in groupCopy)
                                        {
                                            if (depX != depY)
                                            {
                                                if (depY.DependencyType == DependencyType.Optional && IgnoreImpliciteDependencies && requiredItemsPresent) 
                                                {
                                                    continue;
                                                }
                                                //other items may be removed from other iterations of x and y
                                                //only remove if x supersedes y
                                                Product productX = Context.SimApplicationContext.Current.ProductListingManager.GetProduct(depY.ProductInstallGuid);
                                                Product productY = Context.SimApplicationContext.Current.ProductListingManager.GetProduct(depX.ProductInstallGuid);
                                                if (Dependencies.IsInProductSupersedenceTree(productX, productY))
                                                {
                                                    // If the product of depY is disabled per
                                                    // DetectDisabledDependencies, depY is dropped,
                                                    // otherwise depX. List.Remove just returns false
                                                    // when that entry was already removed in an earlier
                                                    // pass.
                                                    group.Remove(!string.IsNullOrEmpty(DetectDisabledDependencies(productX.ProductInstallGuid)) ? depY : depX);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            //continue to reduce group list by selecting the latest product version (that is AUTO selecthe VERSION in SIM) of the group
                            if (group.Count > 1)
                            {
                                // new Version() is 0.0, so the first entry with a higher parsed
                                // version replaces it. Example with auto-select on: entries at 2.1
                                // and 2.10 pick 2.10, because Version compares each part as a
                                // number.
                                var currentVers = new Version();
                                // Fallback used when no entry wins below, for instance with
                                // auto-select off and no required entry in the group.
                                Guid prodGuidToAdd = group[0].ProductInstallGuid;
                                foreach (Dependency dependency in group)
                                {
                                    var thisProdVers = new Version(Context.SimApplicationContext.Current.ProductListingManager.GetProduct(dependency.ProductInstallGuid).Version);
                                    if (AutoSelectLatestDependencyInGroup)
                                    {
                                        if (thisProdVers > currentVers)
                                        {
                                            currentVers = thisProdVers;
                                            prodGuidToAdd = dependency.ProductInstallGuid;
                                        }
                                    }
                                    else //auto select the version of a required product and possibly add an optional product to the list to be added
                                    {
                                        if (dependency.DependencyType == DependencyType.Required
                                            && thisProdVers > currentVers)
                                        {
                                            currentVers = thisProdVers;
                                            prodGuidToAdd = dependency.ProductInstallGuid;
                                        }
                                    }
                                }
                                // This branch raises ItemAdd at once and does not put the GUID
                                // into dependencyGuidList, unlike the single-entry branches. The
                                // pick therefore bypasses post-processing and the final add in
                                // AddDependencies.
                                AddItem(prodGuidToAdd);
                                selectedGuid = prodGuidToAdd;
                            }
                            else
                            {
                                // Narrowing left a single entry, which is recorded for
                                // AddDependencies to add after post-processing.
                                selectedGuid = group[0].ProductInstallGuid;
                                dependencyGuidList.Add(selectedGuid);
                            }
                        }
                        else
                        {
                            selectedGuid = group[0].ProductInstallGuid;
                            dependencyGuidList.Add(selectedGuid);
                        }

                        Product prodGuyIWantedToInstall = Context.SimApplicationContext.Current.ProductListingManager.GetProduct(selectedGuid);
                        // The recursion resolves the chosen product's own dependencies against the
                        // same list, so later groups see those picks through AnyDependencyInList.
                        if (DetermineDependencies(originallyRequestedProduct, prodGuyIWantedToInstall, dependencyGuidList) == false)
                        {
                            return false; 
                        }

                    }
                }
            }

            IEnumerable<Product> components = productToAdd.ProductComponents.OfType<ProductComponentProduct>().Select(pcp => pcp.GetEntity());
            foreach (var comp in components)
            {
                // Components that carry a Required-level warning are not resolved; the rest are
                // walked with the same list.
                if (comp.WarningsSeverity != ProductWarningKey.WarningReason.Required
                    && DetermineDependencies(originallyRequestedProduct, comp, dependencyGuidList) == false)
                {
                    return false;
                }
            }
            
            return true;
        }
    }
}
