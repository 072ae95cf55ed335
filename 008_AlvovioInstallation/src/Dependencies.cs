using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Xml;
using System.Text;

namespace Alvovio.Installation
{
    /// <summary>
    /// Static helpers that resolve dependency, supersedence and component relations against the
    /// current product listing, plus instance checks for server-hierarchy restrictions.
    /// </summary>
    class Dependencies
    {
        #region Product Relationship Retrieval Functions
        /// <summary>
        /// Returns a list of all installed products that rely on a specified product being installed in order to function.
        /// </summary>
        /// <param name="productInQuestion">The product being considered for removal.</param>
        /// <param name="installedProductsList">The dictionary of installed products.</param>
        internal static List<Product> GetInstalledDependentsOfProduct(Product productInQuestion, ICollection<Product> installedProductsList)
        {
            List<Product> installedDependents = new List<Product>();

            foreach (Product installedProduct in installedProductsList)
            {
                #region Check our if productInQuestion is a required dependency of this installed product.

                //don't bother if we're considering a product against itself.
                if (installedProduct.ProductInstallGuid != productInQuestion.ProductInstallGuid)
                {
                    // Copied because GetDependencyGroup removes entries from the list it is given,
                    // and the product's own collection must stay intact.
                    List<Dependency> allDependencies = new List<Dependency>();
                    foreach (Dependency dependency in installedProduct.Dependencies)
                    {
                        allDependencies.Add(dependency);
                    }

                    //check group by group
                    while (allDependencies.Count > 0)
                    {
                        //Get the next dependency group
                        List<Dependency> group = GetDependencyGroup(ref allDependencies);
                        //check if theis group is all-or-nothing; if so, is productInQuestion the only thing that satisfies it?
                        if (IsOnlyInstalledDependentInGroup(productInQuestion.ProductInstallGuid, group))
                        {
                            // A product with several groups that rely only on productInQuestion is
                            // added once per such group, so the result can contain duplicates.
                            installedDependents.Add(installedProduct);
                        }
                    }
                }

                #endregion
            }
            return installedDependents;
        }

        /// <summary>
        /// Checks if a dependency group has an installed product
        /// </summary>
        /// <param name="group">The dependency group to consider.</param>
        internal static bool AnyDependencyInGroupInstalled(List<Dependency> group)
        {
            // Counts any install state, unlike AnyOtherDependencyInGroupInstalled, which counts
            // only completed installs.
            Dictionary<Guid, Product> installedProducts =
                SimApplicationContext.Current.ProductListingManager.GetInstalledProducts();
            foreach (Dependency dependency in group)
                if (installedProducts.ContainsKey(dependency.ProductInstallGuid))
                    return true;
            return false;
        }

        // SIM-9258
        // Cheecking that dependecy group is enabled or not.
        internal static bool AnyDependencyInGroupEnabled(List<Dependency> group)
        {
            // A group counts as enabled if any product in the listing with a matching guid is
            // enabled, whether or not it is installed.
            foreach (Dependency dependency in group)
                foreach (Product p in SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values)
                    if (p.ProductInstallGuid == dependency.ProductInstallGuid && p.Enabled == true)
                        return true;
            return false;
        }

        /// <summary>
        /// Checks if another dependency in this group is already installed, not counting itemGuid.
        /// This function is intended to be used when considering whether another dependency in this
        /// dependency group relies on this same thing.
        /// </summary>
        /// <param name="group">The dependency group to consider.</param>
        /// <param name="guid">The guid of the Product to ignore.</param>
        internal static bool AnyOtherDependencyInGroupInstalled(List<Dependency> group, Guid guid)
        {
            Dictionary<Guid, Product> installedProducts = new Dictionary<Guid, Product>();
            //Only consider products that are complete--an incomplete install should not prevent removal of
            //another product that was only installed because of that incomplete product's dependencies)
            installedProducts =
                SimApplicationContext.Current.ProductListingManager.GetInstalledProducts(InstallState.Completed);

            foreach (Dependency dependency in group)
                if (dependency.ProductInstallGuid != guid && installedProducts.ContainsKey(dependency.ProductInstallGuid))
                    return true;

            return false;
        }

        /// <summary>
        /// Pops the first dependency off of the ref list, and also pops other dependencies
        /// with the same GroupID off of the list.
        /// </summary>
        internal static List<Dependency> GetDependencyGroup(ref List<Dependency> dependencies)
        {
            // Precondition: the list must not be empty, or indexing [0] throws. The caller loops
            // while Count is greater than 0.
            List<Dependency> group = new List<Dependency>() { dependencies[0] };
            dependencies.RemoveAt(0);

            for (int i = 0; i < dependencies.Count; i++)
            {
                if (dependencies[i].GroupId == group[0].GroupId)
                {
                    group.Add(dependencies[i]);
                    // The index is decremented after RemoveAt so that the element shifted into
                    // slot i is checked on the next pass.
                    dependencies.RemoveAt(i--);
                }
            }
            return group;
        }

        /// <summary>
        /// Checks whether the specified product is an installed dependent from a group.
        /// If the group has other installed products that could satisfy the dependency,
        /// this function will return false.
        /// </summary>
        internal static bool IsOnlyInstalledDependentInGroup(Guid itemGuid, List<Dependency> group)
        {
            bool itemGuidFound = false;

            foreach (Dependency dependency in group)
            {
                if (dependency.ProductInstallGuid == itemGuid)
                {
                    itemGuidFound = true;
                    break;
                }
            }
            if (itemGuidFound == false)
                return false;

            // Any other completed install in the group can satisfy the dependency, so itemGuid is
            // not the only provider.
            if (AnyOtherDependencyInGroupInstalled(group, itemGuid))
                return false;
            return true;
        }
        #endregion

        #region Product Supersedence Retrieval Functions

        /// <summary>
        /// Determines (recursively) whether the productToConsider supersedes, or
        /// indirectly supersedes, the possibleSupersededProduct.
        /// </summary>
        /// <param name="productToConsider">Product that may supersede our product in question</param>
        /// <param name="possibleSupersededProduct">The product which we may be superseded</param>
        public static bool IsInProductSupersedenceTree(Product productToConsider, Product possibleSupersededProduct)
        {
            // Recursion has no visited set, so a supersedence cycle longer than one step would
            // recurse without end.
            foreach (Supersede supersede in productToConsider.Supersedes)
            {
                if (supersede.ProductInstallGuid == possibleSupersededProduct.ProductInstallGuid)
                {
                    return true; //one of the supersedes is the product in question
                }
                else //check that the product supersedes the product in question
                {
                    // GetProduct is assumed to return a product for every superseded guid. A null
                    // would throw on the recursive call.
                    if (IsInProductSupersedenceTree(SimApplicationContext.Current.ProductListingManager.GetProduct(supersede.ProductInstallGuid), possibleSupersededProduct))
                        return true;
                }
            }

            //none of these products are in supersedence constraints--meaning they're not in the superseded tree
            return false;
        }

        /// <summary>
        /// Retrieves a top product amongst a group of supersedence relations.
        /// This is necessary because supersedence relations are bidirectional,
        /// but only in a straight line.
        /// </summary>
        public static Product GetSupersedeTreeTopProduct(Product productToConsider)
        {
            //no supersedes, must be top product.
            if (productToConsider.Supersedes.Count == 0)
                return productToConsider;

            // Only the first valid supersede is followed. Self-references are skipped, and if
            // every entry is a self-reference the method returns null.
            foreach (Supersede supersede in productToConsider.Supersedes)
            {
                Product topProduct = SimApplicationContext.Current.ProductListingManager.GetProduct(supersede.ProductInstallGuid);
                if (topProduct.ProductInstallGuid == productToConsider.ProductInstallGuid)
                {
                    // A product entry may list itself as superseded.
                    LogActivity.ReportError("Invalid superseed entry detected during OL scan product installation superseeds itself:: " + topProduct.ProductInstallGuid.ToString());
                    continue; // protection from infinite loop. and try to proceed and get results.
                }
                return GetSupersedeTreeTopProduct(topProduct);
            }
            return null;
        }

        /// <summary>
        /// The logic is the same as IsInProductSupersedenceTree: true if productToConsider
        /// supersedes productThatMayBeSuperseded, directly or through a chain.
        /// </summary>
        public static bool IsSupersededByProduct(Product productToConsider, Product productThatMayBeSuperseded)
        {
            foreach (Supersede supersede in productToConsider.Supersedes)
            {
                if (supersede.ProductInstallGuid == productThatMayBeSuperseded.ProductInstallGuid)
                {
                    return true; //one of the supersedes is the product in question
                }
                else //check that the product supersedes the product in question
                {
                    if (IsSupersededByProduct(SimApplicationContext.Current.ProductListingManager.GetProduct(supersede.ProductInstallGuid), productThatMayBeSuperseded))
                        return true;
                }
            }

            //none of these products are in supersedence constraints--meaning they're not in the superseded tree
            return false;
        }
        #endregion

        #region Product Dependency Retrieval Functions
        /// <summary>
        /// Returns true as soon as one group leads to dependedUponProduct. productChain then holds
        /// the path, with productToConsider added last.
        /// </summary>
        public static bool IsDependentOnProduct(Product productToConsider, Product dependedUponProduct, bool considerInstalledDependencies, bool considerSelectableDependencies, out DependentProductChain productChain)
        {
            productChain = new DependentProductChain();

            #region Check if the product depends (either direct or indirect) on this product via the product's dependency lists.

            //catalog all the dependencies by dependency group
            Dictionary<int, List<Dependency>> allDependencies = new Dictionary<int, List<Dependency>>();
            // Dependencies are bucketed by GroupId. Members of one group are alternatives, and any
            // one of them satisfies the group.
            foreach (Dependency temp in productToConsider.Dependencies)
            {
                if (!allDependencies.ContainsKey(temp.GroupId))
                    allDependencies.Add(temp.GroupId, new List<Dependency>());
                allDependencies[temp.GroupId].Add(temp);
            }

            //check group by group
            foreach (List<Dependency> group in allDependencies.Values)
            {
                if (considerInstalledDependencies)
                {
                    // SIM-9258
                    // Skip groups that are already satisfied by an installed product.
                    if (Dependencies.AnyDependencyInGroupInstalled(group))
                        continue;
                }

                // SIM-9258 
                // Do not proceed further > do not scan for chain in case the group has already selected dependeny
                if (considerSelectableDependencies)
                    if (Dependencies.AnyDependencyInGroupEnabled(group))
                        continue;

                bool foundMatchingDependency = false;

                foreach (Dependency d in group)
                {
                    DependentProductChain dependentProductChain;
                    // Recursion on a group member comes first. A direct match on
                    // dependedUponProduct only sets the flag, so the loop keeps scanning for a
                    // deeper chain to record.
                    if (SimApplicationContext.Current.ProductListingManager.ProductListing.Products.ContainsKey(d.ProductInstallGuid) && IsDependentOnProduct(SimApplicationContext.Current.ProductListingManager.GetProduct(d.ProductInstallGuid), dependedUponProduct, considerInstalledDependencies, considerSelectableDependencies, out dependentProductChain))
                    {
                        foreach (DependentProduct dependentProduct in dependentProductChain.Values)
                        {
                            // Entries already in the chain are kept, so the first path recorded
                            // for a product wins.
                            if (!productChain.ContainsKey(dependentProduct.Product.ProductInstallGuid))
                                productChain.Add(dependentProduct.Product.ProductInstallGuid, dependentProduct);
                        }
                        foundMatchingDependency = true;
                        break;
                    }
                    else if (d.ProductInstallGuid == dependedUponProduct.ProductInstallGuid)
                        foundMatchingDependency = true;
                }

                if (foundMatchingDependency)
                {
                    //get the productString to use in the print statement
                    Product head = productToConsider;

                    int counter = 0;
                    StringBuilder sb = new StringBuilder();
                    if (group.Count > 1)
                        sb.Append(UIStrings.One_of_the_Following_Products);

                    foreach (Dependency d in group)
                    {
                        if (SimApplicationContext.Current.ProductListingManager.ProductListing.Products.ContainsKey(d.ProductInstallGuid))
                        {
                            Product dProduct = SimApplicationContext.Current.ProductListingManager.GetProduct(d.ProductInstallGuid);
                            sb.Append(dProduct.NameAndVersion);
                            // The counter advances even for members missing from the listing. If
                            // the last member is missing, the text ends with a trailing ", ".
                            if (counter < group.Count - 1)
                                sb.Append(", ");
                        }
                        counter++;
                    }

                    // The untranslated description is for logs. The UIStrings text lists the
                    // products from the group for display.
                    productChain.Add(head.ProductInstallGuid, new DependentProduct(head, "depends on product '" + dependedUponProduct.NameAndVersion + "'", string.Format(UIStrings.Product_Requires, sb)));
                    return true;
                }
            }
            #endregion

            return false;
        }


        #endregion

        #region Product Component Retrieval Functions

        /// <summary>
        /// Returns whether the potentialComponentProduct is a component of the potentialAncestorProduct.
        /// </summary>
        public static bool IsComponentOfProduct(Product potentialComponentProduct, Product potentialAncestorProduct)
        {
            // Recurses through nested product components without cycle protection.
            foreach (ProductComponentProduct component in potentialAncestorProduct.ProductComponents.OfType<ProductComponentProduct>())
            {
                if (potentialComponentProduct.ProductInstallGuid == component.ComponentGuid)
                    return true;
                else
                {
                    Product productComponent = component.GetEntity();
                    if (IsComponentOfProduct(potentialComponentProduct, productComponent))
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region Hierarchy Exist Flag
        /// <summary>
        /// True means the product is allowed in the current hierarchy. False when the product
        /// itself is restricted to the other side, or when a mandatory dependency is blocked either
        /// directly or through its components.
        /// </summary>
        public bool IsHierarchyDisabledProduct(Product p)
        {
            bool result = true;
            // && binds tighter than ||, so this reads as (parentServerOnly and a child exists) or
            // (childServerOnly and a parent exists).
            if (p.HierarchyAllowMode.Equals(HierarchyAllowMode.parentServerOnly) && SimApplicationContext.Current.ProductListingManager.IsChildSMPEnvironmentExist || p.HierarchyAllowMode.Equals(HierarchyAllowMode.childServerOnly) && SimApplicationContext.Current.ProductListingManager.IsParentSMPEnvironemtExist)
            {
                result = false;
            }
            else if (p.HierarchyAllowMode.Equals(HierarchyAllowMode.allHierarchy))
            {
                foreach (Dependency d in p.Dependencies)
                {
                    if (SimApplicationContext.Current.ProductListingManager.ProductListing.Products.ContainsKey(d.ProductInstallGuid) && d.DependencyType == DependencyType.mandatory)
                    {
                        Product dependentProduct = SimApplicationContext.Current.ProductListingManager.ProductListing.Products[d.ProductInstallGuid];
                        if (dependentProduct.HierarchyAllowMode.Equals(HierarchyAllowMode.childServerOnly) && SimApplicationContext.Current.ProductListingManager.IsParentSMPEnvironemtExist || dependentProduct.HierarchyAllowMode.Equals(HierarchyAllowMode.parentServerOnly) && SimApplicationContext.Current.ProductListingManager.IsChildSMPEnvironmentExist)
                        {
                            result = false;
                        }
                        else if (!IsHierarchyDisabledProductComponent(dependentProduct))
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks components only two levels deep, and only when the product and the intermediate
        /// component are allHierarchy. Deeper nesting is not examined.
        /// </summary>
        public bool IsHierarchyDisabledProductComponent(Product p)
        {
            bool result = true;
            if (p.HierarchyAllowMode.Equals(HierarchyAllowMode.allHierarchy))
            {
                foreach (ProductComponentProduct component in p.ProductComponents.OfType<ProductComponentProduct>())
                {
                    Product componentpro = component.GetEntity();
                    if (componentpro.HierarchyAllowMode.Equals(HierarchyAllowMode.childServerOnly) && SimApplicationContext.Current.ProductListingManager.IsParentSMPEnvironemtExist || componentpro.HierarchyAllowMode.Equals(HierarchyAllowMode.parentServerOnly) && SimApplicationContext.Current.ProductListingManager.IsChildSMPEnvironmentExist)
                    {
                        result = false;
                    }
                    else if (componentpro.HierarchyAllowMode.Equals(HierarchyAllowMode.allHierarchy))
                    {
                        foreach (ProductComponentProduct intermediateComponent in componentpro.ProductComponents.OfType<ProductComponentProduct>())
                        {
                            Product enttity = intermediateComponent.GetEntity();
                            if (enttity.HierarchyAllowMode.Equals(HierarchyAllowMode.childServerOnly) && SimApplicationContext.Current.ProductListingManager.IsParentSMPEnvironemtExist || enttity.HierarchyAllowMode.Equals(HierarchyAllowMode.parentServerOnly) && SimApplicationContext.Current.ProductListingManager.IsChildSMPEnvironmentExist)
                            {
                                result = false;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True if the product has a mandatory dependency in dicProduct that is not yet installed
        /// and configured. Otherwise true if any of its components is in dicProduct.
        /// </summary>
        public bool IsHierachyDisabledForDependentProduct(Product product, Dictionary<Guid, Product> dicProduct)
        {
            bool dependentProductExist = false;
            foreach (Dependency d in product.Dependencies)
            {
                if (SimApplicationContext.Current.ProductListingManager.ProductListing.Products.ContainsKey(d.ProductInstallGuid))
                {
                    Product p = SimApplicationContext.Current.ProductListingManager.ProductListing.Products[d.ProductInstallGuid];
                    if (d.DependencyType == DependencyType.mandatory && !(p.InstalledAndConfigured) && dicProduct.ContainsKey(p.ProductInstallGuid))
                    {
                        dependentProductExist = true;
                    }
                }
            }
            if (!dependentProductExist)
            {
                foreach (ProductComponentProduct component in product.ProductComponents.OfType<ProductComponentProduct>())
                {
                    if (dicProduct.ContainsKey(component.ComponentGuid))
                    {
                        dependentProductExist = true;
                    }
                }
            }
            return dependentProductExist;
        }

        /// <summary>
        /// Defaults to true, and also returns true when no hierarchy exists or when an exception
        /// occurs, so a failure never blocks the product.
        /// </summary>
        public bool IsHierarchyExist(Product p)
        {
            bool result = true;
            try
            {
                if (SimApplicationContext.Current.ProductListingManager.IsHierarchyExist)
                {
                    if (!IsHierarchyDisabledProduct(p))
                    {
                        result = false;
                    }
                    else if (!IsHierarchyDisabledProductComponent(p))
                    {
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportError("Excetion Ocuured at function GetHierarchyExist() :: " + ex.Message);
            }

            return result;
        }
        #endregion
    }
}
