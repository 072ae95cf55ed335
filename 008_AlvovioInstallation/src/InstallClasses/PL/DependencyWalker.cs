/*
 * Works out which products an install, repair or uninstall touches. It walks product component
 * trees, dependencies, supersedes lists and incompatibility lists against the installed products
 * held by SimApplicationContext.Current.ProductListingManager. The static builders start from the
 * installed list as a ProductsCollection, remove the user's selection with RemoveFlags, then
 * recurse through ProductComponentProduct children to find what changed. GetOrderedConfigList
 * reads each configuration file's XML and regroups the files so that those of one product stay
 * together, with hotfix configurations after the others. An instance only stores the selected and
 * available product collections and hands the selection to the static incompatibility lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Brareza.NS.Utilities;
using Alvovio.Installation.Context;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.InstallClasses.PL
{
    /// <summary>
    /// Most members are static and read the shared product listing; only the incompatibility lookup
    /// overload uses the instance state.
    /// </summary>
    class DependencyWalker
    {
        private readonly ICollection<Product> _selectedProducts;
        private readonly ICollection<Product> _availableProducts;

        /// <summary>
        /// Threshold for IsProductFIPSCompliant, compared with System.Version ordering.
        /// </summary>
        private static readonly Version kFirstFIPSCompliantVersion = new Version(8, 0, 0);

        /// <summary>
        /// A package is judged by its own version; any other product type is judged by the version
        /// of a Platform dependency whose product reports IsPlatform, and the first match returns
        /// true. For example, a package at "8.2.0" is compliant and one at "7.5.2" is not. A
        /// version string that Version cannot parse makes the constructor throw out of this method.
        /// </summary>
        internal static bool IsProductFIPSCompliant(Product product)
        {
            if (product.ProductType == ProductType.Package)
            {
                if (new Version(product.Version) >= kFirstFIPSCompliantVersion)
                    return true;
            }
            else
            {
                foreach (var dependency in product.Dependencies)
                {
                    if (dependency.DependencyType == DependencyType.Platform)
                    {
                        var platform = dependency.Product;
                        if (platform.IsPlatform)
                            if (new Version(platform.Version) >= kFirstFIPSCompliantVersion)
                                return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// With chooseOptional the filter's Unfiltered dictionary is used, so products the filters
        /// would drop are still included. Each product is added with a predicate that checks
        /// whether a node's Product is in the installed list. With bFollowUpdates the collection
        /// uses FollowUpdates return mode.
        /// </summary>
        internal static ProductsCollection BuildComponentSelectionFromInstalledList(bool bFollowUpdates = false, bool chooseOptional = false)
        {
            ProductsCollection retVal = bFollowUpdates ? new ProductsCollection(ProductsTree.ReturnMode.FollowUpdates) : new ProductsCollection(ProductsTree.ReturnMode.Normal);

            ProductFilter filter = ProductSelectionManager.CreateFilterForInstalledProducts(chooseOptional, InstallState.Available);

            var productDict = chooseOptional ? filter.Unfiltered : filter.AfterAllFilters;

            foreach (Product product in productDict.Values)
                retVal.Add(product, p => SimApplicationContext.Current.ProductListingManager.InstalledProducts.Contains(p.Product));

            return retVal;
        }

        /// <summary>
        /// Reconfiguration follows updates but does not choose optional products.
        /// </summary>
        internal static ProductsCollection BuildComponentSelectionFromInstalledListForReconfig()
        {
            return BuildComponentSelectionFromInstalledList(true);
        }

        // Finds all products and packages and adds product instance to the collection
        internal static ProductsCollection BuildUnfilteredComponentSelectionFromInstalledList()
        {
            // No ProductFilter is applied here, so every installed product goes in, in Normal
            // return mode.
            ProductsCollection retVal = new ProductsCollection(ProductsTree.ReturnMode.Normal);

            foreach (Product product in SimApplicationContext.Current.ProductListingManager.InstalledProducts)
                retVal.Add(product, p => SimApplicationContext.Current.ProductListingManager.InstalledProducts.Contains(p.Product));

            return retVal;
        }

        /// <summary>
        /// Recurses post-order, so nested product components are offered before their parent. A
        /// component is recorded only if it is absent from the remaining collection and not already
        /// recorded, which keeps shared components to a single entry.
        /// </summary>
        private static void DetectUninstallComponents(IDictionary<Guid, Product> uninstallComponents,
                                                      Product component, ProductsCollection remaingProductsCollection)
        {
            foreach (ProductComponentProduct pcProduct in component.ProductComponents.OfType<ProductComponentProduct>())
            {
                DetectUninstallComponents(uninstallComponents, pcProduct.GetEntity(), remaingProductsCollection);
            }
            if (!remaingProductsCollection.Contains(component.ProductInstallGuid) && !uninstallComponents.ContainsKey(component.ProductInstallGuid))
            {
                uninstallComponents.Add(component.ProductInstallGuid, component);
            }
        }

        /// <summary>
        /// The type of the first selected product decides the mode for the whole call. An empty
        /// selection is treated as OptionalDocumentation, which is outside the dependent-uninstall
        /// set, so optional installs are then gathered at the end.
        /// </summary>
        internal static List<Product> BuildComponentsToUninstallList(List<Product> selectedComponents, out ProductsCollection remaingProductsCollection)
        {
            IDictionary<Guid, Product> uninstallComponents = new Dictionary<Guid, Product>();
            ProductType currentType = (selectedComponents.Count == 0 )? ProductType.OptionalDocumentation : selectedComponents[0].ProductType;
            bool allowDependentUninstall = currentType == ProductType.OptionalProduct ||
                                currentType == ProductType.AddonOrPlatform ||
                                currentType == ProductType.OptionalLangPack;
            // The out collection starts as the full installed selection and loses each chosen
            // product, together with its components, parent dependents and updates. Whatever
            // remains afterwards is what stays installed.
            remaingProductsCollection = BuildComponentSelectionFromInstalledList(false, allowDependentUninstall);
            foreach (Product product in selectedComponents)
            {
                remaingProductsCollection.Remove(product,
                    ProductsTree.RemoveFlags.Components | ProductsTree.RemoveFlags.ParentDependentProducts | ProductsTree.RemoveFlags.ProductUpdates);
            }

            // A fresh build is walked because the remaining collection has already been pruned.
            // Any node of the full tree that is missing from the remaining collection becomes an
            // uninstall entry.
            foreach (Product product in BuildComponentSelectionFromInstalledList(false,allowDependentUninstall))
            {
                DetectUninstallComponents(uninstallComponents, product, remaingProductsCollection);
            }

            // Add-ons and platforms that were selected directly are added even if the walk did not
            // reach them.
            if (currentType == ProductType.AddonOrPlatform)
            {
                foreach (Product product in selectedComponents)
                {
                    if ((product.ProductType == ProductType.AddonOrPlatform) && !uninstallComponents.ContainsKey(product.ProductInstallGuid))
                    {
                        uninstallComponents.Add(product.ProductInstallGuid, product);
                    }
                }
            }

            List<Product> retVal = uninstallComponents.Values.ToList();
            // The list is reversed, so entries recorded later, such as parents after their
            // components, come first.
            retVal.Reverse();

            // Outside dependent-uninstall mode, installed documentation packs, migration wizard
            // and language packs tied to the products being removed are also uninstalled.
            if (!allowDependentUninstall)
            {
                OptionalInstallsSelector optinoalInstallSelector =
                    new OptionalInstallsSelector(SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values, null)
                        {
                            SelectDocumentationPacks = true,
                            SelectMigrationWizard = true,
                            SelectLanguagePacks = true
                        };
                // The selector receives a dictionary that maps each guid to itself, used only as a
                // set of the products being removed.
                Dictionary<Guid, Product> uninstallList = optinoalInstallSelector.SelectInstalledOptionalProducts(retVal.ToDictionary(a => a.ProductInstallGuid, a => a.ProductInstallGuid));
                // Optional products are put at the front, so they come before the products they
                // belong to.
                retVal.InsertRange(0, uninstallList.Values.ToList());
            }

                return retVal;
        }

        /// <summary>
        /// Children are handled first, and any component still in the remaining collection is taken
        /// out of the repair set. A suite is removed with no flags; other types are removed with
        /// RemoveFlags.Components.
        /// </summary>
        private static void DetectRepairComponents(ProductsCollection repairProductsCollection, Product component, ProductsCollection remaingProductsCollection)
        {
            foreach (ProductComponentProduct pcProduct in component.ProductComponents.OfType<ProductComponentProduct>())
            {
                DetectRepairComponents(repairProductsCollection, pcProduct.GetEntity(), remaingProductsCollection);
            }
            if (remaingProductsCollection.Contains(component.ProductInstallGuid))
            {
                repairProductsCollection.Remove(component.ProductInstallGuid,
                    component.ProductType==ProductType.Suite? default(ProductsTree.RemoveFlags): 
                    ProductsTree.RemoveFlags.Components);
            }
        }

        /// <summary>
        /// The result is the installed set minus everything unaffected by removing the selection
        /// with the caller's flags. For example, suppose installed A has component B, C is also
        /// installed, and A is selected with Components. Then remaining becomes {C}, and the repair
        /// set starts as {A,B,C} and ends as {A,B}.
        /// </summary>
        internal static ProductsCollection BuildComponentsToRepairCollection(List<Product> selectedComponents,
            ProductsTree.RemoveFlags flags)
        {
            ProductsCollection remaingProductsCollection = BuildUnfilteredComponentSelectionFromInstalledList();
            ProductsCollection repairProductsCollection = new ProductsCollection(ProductsTree.ReturnMode.FollowUpdates);
            // The repair collection is filled before any removal, from the still-complete
            // remaining collection.
            repairProductsCollection.AddRange(remaingProductsCollection);
            foreach (Product product in selectedComponents)
            {
                remaingProductsCollection.Remove(product, flags);
            }

            foreach (Product product in SimApplicationContext.Current.ProductListingManager.InstalledProducts)
            {
                DetectRepairComponents(repairProductsCollection, product, remaingProductsCollection);
            }

            return repairProductsCollection;
        }

        /// <summary>
        /// Recurses through nested products, then collects each dependency flagged
        /// InstallAfterDependent that is itself selected. The All check keeps each
        /// ProductInstallGuid to one entry.
        /// </summary>
        private static void DetectInstallAfterDependant(ProductsCollection selectedComponents, Product component, List<Product> afterDependant)
        {
            foreach (ProductComponentProduct pcProduct in component.ProductComponents.OfType<ProductComponentProduct>())
            {
                DetectInstallAfterDependant(selectedComponents, pcProduct.GetEntity(), afterDependant);
            }
            foreach (var dependency in component.Dependencies)
            {
                if (dependency.InstallAfterDependent &&
                    selectedComponents.Contains(dependency.ProductInstallGuid) &&
                    afterDependant.All(x => x.ProductInstallGuid != dependency.ProductInstallGuid))
                {
                    afterDependant.Add(dependency.Product);
                }
            }
        }

        /// <summary>
        /// Entries appear in the order they are discovered while walking the selection, not in
        /// install order.
        /// </summary>
        internal static List<Product> DetectInstallAfterDependantProducts(ProductsCollection selectedComponents)
        {
            List<Product> retVal = new List<Product>();

            foreach (Product product in selectedComponents)
            {
                DetectInstallAfterDependant(selectedComponents, product, retVal);
            }

            return retVal;
        }

        // orderedComponentList ordering is important for HF ordering
        // collectedConfigList specifies which configurations has to be collected for each product
        internal static ICollection<ConfigurationInfo> GetOrderedConfigList(ProductsCollection orderedComponentList,
                                                                          Dictionary<string, ConfigurationInfo> collectedConfigList)
        {
            /// products guid and HF flag is needed for the ordering
            List<ProductConfigurationInfo> productConfigListToOrder = new List<ProductConfigurationInfo>();
            // Product guids of configurations already processed. Only earlier entries in
            // collectedConfigList order count for the remap below.
            HashSet<Guid> configGuidList = new HashSet<Guid>();

            foreach (var entry in collectedConfigList.Values)
            {
                ProductConfigurationInfo configInfo = LoadProductConfigurationDetails(entry);

                // A config is rechecked against the package tree only if it is not already flagged
                // hotfix and carries both a product guid and an MSI product code.
                if (!configInfo.IsHotfix && configInfo.ProductGuid != Guid.Empty && configInfo.msiProductCode != Guid.Empty)
                {
                    // for multipackage products with Windows Installer files we don't know whether the package is HF or not
                    // from the config file
                    configInfo.IsHotfix = DetectPackageisHF(configInfo.msiProductCode, orderedComponentList);
                }

                // if the HF check returns true then we have to use the default install product guid
                if (configInfo.IsHotfix && configInfo.DefaultInstallationProductGuid != Guid.Empty
                    && configInfo.ProductGuid != configInfo.DefaultInstallationProductGuid
                    && configGuidList.Contains(configInfo.DefaultInstallationProductGuid)
                    && !configGuidList.Contains(configInfo.ProductGuid)
                    )
                {
                    // The remap applies to a hotfix whose default guid differs from its own, where
                    // the default guid was already seen and its own guid was not. It then joins
                    // the group of the default product.
                    configInfo.ProductGuid = configInfo.DefaultInstallationProductGuid;
                }
                LogActivity.ReportVerbose("Initial cofig order:" + entry.ProductConfigPath);

                productConfigListToOrder.Add(configInfo);
                configGuidList.Add(configInfo.ProductGuid);
            }

            /// For every configuration file we collect all the configuration files
            /// that belongs to the same product and sorts them so that hotfix
            /// configurations follow the product's other configurations
            List<ConfigurationInfo> orderedConfigList = new List<ConfigurationInfo>();
            HashSet<string> collectedConfigPathList = new HashSet<string>();

            // Each unvisited config becomes the root of a group. Visited paths are skipped, so
            // every config appears once in the result.
            for (int i = 0; i < productConfigListToOrder.Count; i++)
            {

                if (collectedConfigPathList.Contains(productConfigListToOrder[i].ConfigurationInfo.ProductConfigPath))
                    continue;

                List<ProductConfigurationInfo> tempConfigurationListToInstall =
                    new List<ProductConfigurationInfo>() { productConfigListToOrder[i] };

                collectedConfigPathList.Add(productConfigListToOrder[i].ConfigurationInfo.ProductConfigPath);

                // If the config doesn't belong to a product we only keep it in place
                if (productConfigListToOrder[i].ProductGuid != Guid.Empty)
                {
                    // For every config collect the configuraties that belongs to the same product
                    for (int j = productConfigListToOrder.Count - 1; j > i; j--)
                    {
                        // if the product match we can collect the config
                        if (productConfigListToOrder[j].ProductGuid == productConfigListToOrder[i].ProductGuid
                            && !collectedConfigPathList.Contains(productConfigListToOrder[j].ConfigurationInfo.ProductConfigPath))
                        {
                            // Index 0 is the current head of the group, which is no longer the
                            // root once a non-hotfix has been put in front.
                            if (tempConfigurationListToInstall[0].IsHotfix && !productConfigListToOrder[j].IsHotfix)
                            {
                                // the root config is hf, and this is not so insert it before the root
                                tempConfigurationListToInstall.Insert(0, productConfigListToOrder[j]);
                            }
                            else if (productConfigListToOrder[j].IsHotfix)
                            {
                                // A hotfix goes before the first hotfix found at index 1 or later;
                                // if there is none, it is appended. For example, with root A, C
                                // (non-hotfix) and B (hotfix), the group becomes [A,C] and then
                                // [A,C,B].
                                if (tempConfigurationListToInstall.Count > 1)
                                {
                                    int index = 1;
                                    for (; index < tempConfigurationListToInstall.Count; index++)
                                    {
                                        if (tempConfigurationListToInstall[index].IsHotfix)
                                            break;
                                    }
                                    if (index == tempConfigurationListToInstall.Count)
                                        tempConfigurationListToInstall.Add(productConfigListToOrder[j]);
                                    else
                                        tempConfigurationListToInstall.Insert(index, productConfigListToOrder[j]);
                                }
                                else
                                {
                                    tempConfigurationListToInstall.Add(productConfigListToOrder[j]);
                                }
                            }
                            else// insert it into the second position
                            {
                                // A non-hotfix that joins a non-hotfix head takes position 1.
                                // Because j runs backwards, A, N1, N2 becomes [A,N2] and then
                                // [A,N1,N2].
                                tempConfigurationListToInstall.Insert(1, productConfigListToOrder[j]);
                            }
                            collectedConfigPathList.Add(productConfigListToOrder[j].ConfigurationInfo.ProductConfigPath);
                        }
                    }
                }
                // The whole group is emitted as one block at the place of its first member.
                foreach (var configInfo in tempConfigurationListToInstall)
                {
                    orderedConfigList.Add(configInfo.ConfigurationInfo);
                }
            }
            foreach (var configInfo in orderedConfigList)
            {
                LogActivity.ReportVerbose("Final cofig order:" + configInfo.ProductConfigPath);
            }
            return orderedConfigList;
        }

        /// <summary>
        /// Values parsed from one configuration file. IsHotfix and ProductGuid may be rewritten
        /// during ordering.
        /// </summary>
        private class ProductConfigurationInfo
        {
            internal bool IsHotfix { get; set; }
            internal ConfigurationInfo ConfigurationInfo { get; set; }
            internal Guid ProductGuid { get; set; }
            internal Guid DefaultInstallationProductGuid { get; set; }
            internal Guid msiProductCode { get; set; }
        }

        /// <summary>
        /// Reads the root element named item. A missing child element falls back to an empty guid
        /// or "false". Any failure, such as a missing file, bad XML, or bad guid or boolean text,
        /// is logged, and the fields set before the failure are kept. For example, if productGuid
        /// parses but msiProductCode does not, ProductGuid stays set and IsHotfix stays false.
        /// </summary>
        private static ProductConfigurationInfo LoadProductConfigurationDetails(ConfigurationInfo configInfo)
        {
            ProductConfigurationInfo retVal = new ProductConfigurationInfo()
                                                {
                                                    ConfigurationInfo = configInfo,
                                                    ProductGuid = Guid.Empty,
                                                    DefaultInstallationProductGuid = Guid.Empty
                                                };
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(configInfo.ProductConfigPath);
                XmlNode productNode = xmlDoc.SelectSingleNode("item");
                if (productNode != null)
                {
                    retVal.ProductGuid = new Guid(XmlUtils.GetXmlNodeText(productNode, "productGuid", Guid.Empty.ToString("B")));
                    retVal.msiProductCode = new Guid(XmlUtils.GetXmlNodeText(productNode, "msiProductCode", Guid.Empty.ToString("B")));
                    retVal.DefaultInstallationProductGuid = new Guid(XmlUtils.GetXmlNodeText(productNode, "defaultInstallationProductGuid", Guid.Empty.ToString("B")));
                    retVal.IsHotfix = Boolean.Parse(XmlUtils.GetXmlNodeText(productNode, "hotfixConfiguration", "false")); // old products will not have "hotfixconfiguration" in vbr files
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException(LogActivity.SEVERITY_PROFILE,
                                         "Failed to load configuration from" + configInfo.ProductConfigPath, ex);
            }
            return retVal;
        }

        /// Currently we are attaching the default installation product guid to the every msi config file
        /// This wouldn't cause any problem in case of traditional products because ProductGuid is always
        /// the root product guid in this case.
        /// But in case of Windows Installer, this is different beacuse the root product can be a transform(i.e.
        /// defaultinstallationproductguid and the currently certified product's guid can be different)
        /// We should install all the config files before any defaultinstallationproduct msi, hence we identify
        /// the config file whose productguid and the defaultinstallationproductguid are different, and change the productguid to
        /// defaultinstallationproductguid to install the msi file in-order.
        /// To skip this issue, we are only taking the default installation productguid to the packages which are hotfixes
        /// Hotfix products can be identified from the package guid in the config file
        private static bool DetectPackageisHF(Guid packageGuid, IEnumerable<Product> orderedComponentList)
        {
            // True as soon as any product in the list holds the package inside an update product.
            return orderedComponentList.Any(component => PackageisHF(packageGuid, component));
        }

        /// <summary>
        /// Searches the product's components for a package with the given product code and reports
        /// whether the product holding it is an update. A nested product component ends the search
        /// only when it reports an update; otherwise later siblings are examined.
        /// </summary>
        private static bool PackageisHF(Guid packageGuid, Product component)
        {
            // A null product yields false instead of throwing.
            if (component == null) return false;
           
            foreach (var productComponent in component.ProductComponents)
            {
                ProductComponentPackage pcPackage = productComponent as ProductComponentPackage;
                if (pcPackage != null)
                {
                    // found the package;
                    if (pcPackage.GetEntity().ProductCode != packageGuid)
                        continue;

                    // The first package with a matching code decides this level, even when
                    // IsUpdate is false.
                    return component.IsUpdate;
                }

                ProductComponentProduct pcProduct = productComponent as ProductComponentProduct;
                if (pcProduct != null && PackageisHF(packageGuid, pcProduct.GetEntity()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stores the given collection references as they are.
        /// </summary>
        public DependencyWalker(ICollection<Product> selectedProds, ICollection<Product> availableProducts)
        {
            _selectedProducts = selectedProds;
            _availableProducts = availableProducts;
        }

        internal void LookupProductsIncompatibleWithInstalledProducts(ICollection<Product> installedProducts,
                                                                      out List<Product> disabledProducts)
        {
            // Runs the static lookup against the selection given at construction.
            LookupProductsIncompatibleWithInstalledProducts(_selectedProducts, installedProducts, out disabledProducts);
        }

        /// <summary>
        /// Only products in the Installed state are checked, though the progress counter advances
        /// once for every product in the collection. A fresh list is returned, and it can hold the
        /// same product more than once when several installed products are incompatible with it.
        /// </summary>
        internal static void LookupProductsIncompatibleWithInstalledProducts(IEnumerable<Product> selectedProducts,
            ICollection<Product> installedProducts,
            out List<Product> disabledProducts)
        {
            disabledProducts = new List<Product>();
            using (IProgress progress = Progress.GetProgress())
            {
                progress.SetStepsCount(installedProducts.Count);
                foreach (var installedProduct in installedProducts)
                {
                    progress.Increment();

                    if (installedProduct.InstallState == InstallState.Installed)
                        DisableMyIncompatibleProducts(installedProduct, true, "installed", selectedProducts, ref disabledProducts);
                }
            }
        }

        /// <summary>
        /// Nested products are looked up again by guid in the listing, so the listing's instance is
        /// walked rather than the component entity.
        /// </summary>
        private static void DisableMyIncompatibleProducts(Product productMe, bool disable, string reason, IEnumerable<Product> selectedProducts, ref List<Product> disabledProducts)
        {
            foreach (Product product in productMe.ProductComponents.OfType<ProductComponentProduct>().Select(pcp => pcp.GetEntity()))
            {
                DisableMyIncompatibleProducts(SimApplicationContext.Current.ProductListingManager.GetProduct(product.ProductInstallGuid), disable, reason, selectedProducts, ref disabledProducts);
            }

            foreach (var incompatibility in productMe.Incompatibilities)
            {
                bool productmeToBeKept = false;
                Product product = null;
                try
                {
                    // A lookup that throws is logged as a warning and that incompatibility is
                    // skipped.
                    product = SimApplicationContext.Current.ProductListingManager.GetProduct(incompatibility.ProductInstallGuid);
                }
                catch (Exception exp)
                {
                    LogActivity.ReportWarning(exp.Message);
                    // just continue, product doesn't exist
                }

                if (product != null)
                {
                    // For example, take installed X that is incompatible with Y. If a selected Z
                    // supersedes X and does not list Y, then Y is kept. If Z also lists Y, then Y
                    // is disabled.
                    foreach (var p1 in selectedProducts)
                    {
                        if (ProductSupersedesMe(productMe, p1) && !ProductsAreIncompatible(p1, product))
                        {
                            productmeToBeKept = true;
                        }
                    }

                    if (!productmeToBeKept)
                    {
                        disabledProducts.Add(product);
                        // The warning is set on the installed product, naming the incompatible
                        // one, with the caller's disable flag.
                        ProductFilter.SetIncompatibleWarning(productMe, disable, product);
                    }
                }
            }
        }

        /// <summary>
        /// Only possibleSupersedingProduct's own Supersedes list is scanned, by ProductInstallGuid.
        /// </summary>
        internal static bool ProductSupersedesMe(Product me, Product possibleSupersedingProduct)
        {
            foreach (var supersede in possibleSupersedingProduct.Supersedes)
            {
                if (supersede.ProductInstallGuid == me.ProductInstallGuid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// One-directional: only p1's Incompatibilities are checked, so swapping the arguments can
        /// change the result.
        /// </summary>
        internal static bool ProductsAreIncompatible(Product p1, Product p2)
        {
            foreach (var incompatibility in p1.Incompatibilities)
            {
                if (incompatibility.ProductInstallGuid == p2.ProductInstallGuid)
                    return true;
            }
            return false;
        }

        internal static void SetProductWarning(Product p,
                                               ProductWarningKey key,
                                               string disabledReason,
                                               bool disable)
        {
            // Unavailable products are never changed, in either direction.
            if (!p.Available)
            {
                // if the product is not available we don't need to add product warnings
                return;
            }
            if (disable)
            {
                // An existing reason under the same key is kept, so the first reason given wins
                // until it is removed.
                if (!p.Warnings.ContainsKey(key))
                {
                    p.Warnings.Add(key, disabledReason);
                }
            }
            else
            {
                if (p.Warnings.ContainsKey(key))
                {
                    p.Warnings.Remove(key);
                }
            }

        }
    }
}
