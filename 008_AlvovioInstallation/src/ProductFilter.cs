/*
 * Keeps layered views of a product set, each keyed by install GUID. Every product goes into the
 * first view. The selection layer keeps the products whose type fits the type mask and that pass
 * an optional predicate. The version layer drops products that another selected product
 * supersedes, unless ShowAllVersions is set. The category layer keeps the matches for the chosen
 * Filter, and the last layer keeps the matches for the search text. Static factories preset the
 * masks and predicates for each selection screen. Several factories store the installed collection
 * in one static field that their predicates read when they run, so every such filter sees the
 * collection from the latest such factory call. Property setters rerun only the later layers, and
 * static helpers compute GUIDs to ignore and set product warnings.
 */
using System;
using System.Collections.Generic;

using Alvovio.Installation;
using Alvovio.Installation.Xml;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.Context;

using System.Collections;
using System.Linq;

namespace Alvovio.Installation
{
    class ProductFilter
    {
        public static ProductFilter CreateFilterForHotFixesSelection(IEnumerable<Product> products, ProductsCollection installedProducts)
        {
	        // The lambda below reads this static field each time it runs, not when it is created,
	        // so a later factory call changes what this filter sees if its products are filtered
	        // again.
	        _productsInstalledOrSupersededByInstall = installedProducts;
	        // The predicate keeps products that are not installed and configured, are updates, are
	        // not already installed or superseded, and update at least one product that is
	        // installed or superseded.
	        return new ProductFilter(
                products,
                ProductType.Standalone | ProductType.Platform | ProductType.Hotfix,
                _currentPlatform,
                (p => { return !p.InstalledAndConfigured && p.IsUpdate && !_productsInstalledOrSupersededByInstall.ContainsOrSuperseded(p.ProductInstallGuid) && p.Updates.Any(u => _productsInstalledOrSupersededByInstall.ContainsOrSuperseded(u.ProductInstallGuid)); })) 
                { SearchFields = ProductSearchField.Name | ProductSearchField.Description | ProductSearchField.Version | ProductSearchField.InformationLinks, SearchCaseSensitive = false };
        }

        /// <summary>
        /// With no predicate, every product whose type fits the mask reaches the selection layer.
        /// </summary>
        public static ProductFilter CreateFilterForPackageBuildSelection(IEnumerable<Product> products)
        {
            return new ProductFilter(
                products,
                ProductType.Standalone | ProductType.Subordinate | ProductType.Hotfix | ProductType.Platform,
                ProcessorType.X86 | ProcessorType.X64 | ProcessorType.Any, null)
            { SearchFields = ProductSearchField.Name | ProductSearchField.Description | ProductSearchField.Version | ProductSearchField.InformationLinks, SearchCaseSensitive = false };
        }

        /// <summary>
        /// This overload captures its parameter directly rather than the static field, and uses
        /// plain Contains, so superseded installs don't count. It keeps non-hotfix products that
        /// are not installed and that either update an installed product or supersede one.
        /// </summary>
        public static ProductFilter CreateFilterForPackageBuildSelection(IEnumerable<Product> products, ProductsCollection installedProducts)
        {
            return new ProductFilter(
                products,
                ProductType.Standalone | ProductType.Subordinate | ProductType.Hotfix | ProductType.Platform,
                ProcessorType.X86 | ProcessorType.X64 | ProcessorType.Any,
                (p => { return (p.ProductType != ProductType.Hotfix) && !installedProducts.Contains(p.ProductInstallGuid) && (p.IsUpdate && p.Updates.Any(u => installedProducts.Contains(u.ProductInstallGuid)) || ((p.Supersedes.Count > 0) && p.Supersedes.Any(s => installedProducts.Contains(s.ProductInstallGuid)))); })) 
                { SearchFields = ProductSearchField.Name | ProductSearchField.Description | ProductSearchField.Version | ProductSearchField.InformationLinks, SearchCaseSensitive = false };
        }

        /// <summary>
        /// Keeps any product of an allowed type that is neither installed and configured nor
        /// installed or superseded.
        /// </summary>
        public static ProductFilter CreateFilterForInstallSelection(IEnumerable<Product> products, ProductsCollection installedProducts)
        {
	        _productsInstalledOrSupersededByInstall = installedProducts;
	        return new ProductFilter(
                products,
                ProductType.Standalone | ProductType.Subordinate | ProductType.Hotfix | ProductType.Platform,
                _currentPlatform,
                (p => { return !p.InstalledAndConfigured && !(_productsInstalledOrSupersededByInstall.ContainsOrSuperseded(p.ProductInstallGuid)); }))
                { SearchFields = ProductSearchField.Name | ProductSearchField.Description | ProductSearchField.Version | ProductSearchField.InformationLinks, SearchCaseSensitive = false };
        }

        /// <summary>
        /// Only platform products that are not yet installed or superseded pass.
        /// </summary>
        public static ProductFilter CreateFilterForInstallPlatformSelection(IEnumerable<Product> products, ProductsCollection installedProducts)
        {
	        _productsInstalledOrSupersededByInstall = installedProducts;
	        return new ProductFilter(
                products,
                ProductType.Platform,
                _currentPlatform,
                (p => { return !_productsInstalledOrSupersededByInstall.ContainsOrSuperseded(p.ProductInstallGuid); }))
                { SearchFields = ProductSearchField.Name | ProductSearchField.Description | ProductSearchField.Version | ProductSearchField.InformationLinks, SearchCaseSensitive = false };
        }

        /// <summary>
        /// Keeps products reporting Installed; hotfixes are left out by the type mask.
        /// </summary>
        public static ProductFilter CreateFilterForInstalled(ICollection<Product> products)
        {
            return new ProductFilter(
                products,ProductType.Standalone |  ProductType.Subordinate | ProductType.Platform,
                ProcessorType.X86 | ProcessorType.X64,(p => { return p.Installed; }))
                { SearchFields = ProductSearchField.Name | ProductSearchField.Description | ProductSearchField.Version | ProductSearchField.InformationLinks, SearchCaseSensitive = false };
        }

        public static ProductFilter GetCurrentlyInstalledPlatform(ICollection<Product> products)
        {
            return new ProductFilter(
                products,
                ProductType.Platform,
                ProcessorType.X86 | ProcessorType.X64, (p => { return p.Installed; }))
                { SearchFields = ProductSearchField.Name | ProductSearchField.Description | ProductSearchField.Version | ProductSearchField.InformationLinks, SearchCaseSensitive = false };
        }

        /// <summary>
        /// Uses the widest type mask of any factory. It keeps products that are updates or
        /// supersede something and that are not themselves installed or superseded.
        /// </summary>
        public static ProductFilter GetCurrentlyUpgradeForInstalledVersion(IEnumerable<Product> products, ProductsCollection installedProducts)
        {
	        _productsInstalledOrSupersededByInstall = installedProducts;
	        return new ProductFilter(
                products,
                ProductType.Platform | ProductType.Standalone | ProductType.Subordinate | ProductType.Hotfix | ProductType.ITSupportPatch | ProductType.Solution | ProductType.Suite | ProductType.Component,
                ProcessorType.X86 | ProcessorType.X64,
                (p => { return (p.IsUpdate || p.Supersedes.Count > 0) && !(_productsInstalledOrSupersededByInstall.ContainsOrSuperseded(p.ProductInstallGuid)); })) 
                { SearchFields = ProductSearchField.Name | ProductSearchField.Description | ProductSearchField.Version | ProductSearchField.InformationLinks, SearchCaseSensitive = false };
        }

        public ProductType TypeVisibilityFlags
        {
            get { return _typeVisibility; }
            set 
            { 
                // The snapshot must be taken before the rebuild, because SetProductsAndFilter
                // clears _unfiltered_LEVEL0 first; passing its Values directly would feed in an
                // already emptied collection.
                Product[] kvarray = new Product[_unfiltered_LEVEL0.Count];
                _unfiltered_LEVEL0.Values.CopyTo(kvarray,0);
                _typeVisibility = value; 
                SetProductsAndFilter(kvarray);
            }
        }

        public void SetProducts(ICollection<Product> products)
        {
            SetProductsAndFilter(products);
        }

        /// <summary>
        /// Rebuilds every layer from scratch. The selection and version layers are filled together
        /// here, then ApplyVersionFiltering redoes the version layer, and ApplyUserFiltering
        /// rebuilds the category and search layers.
        /// </summary>
        private void SetProductsAndFilter(IEnumerable<Product> products)
        {
            // the filtering algo has four layers

            _unfiltered_LEVEL0.Clear();
            _selectionfiltered_LEVEL2.Clear();
            _versionfiltered_LEVEL3.Clear();
            _userfiltered_category_LEVEL4.Clear();

            // Both flags are forced so that ApplyUserFiltering rebuilds the category layer and not
            // only the search layer.
            _filterchanged = true;
            _searchstringchanged = true;

            foreach (Product p in products)
            {
                // Dictionary.Add throws ArgumentException if two products share an install GUID.
                _unfiltered_LEVEL0.Add(p.ProductInstallGuid, p);

                // Every bit of the product's type must be in the mask. For example, with the mask
                // Platform|Standalone, a Hotfix product stops here but still stays in the first
                // layer.
                if ((_typeVisibility & p.ProductType) == p.ProductType) // see if we need to go on
                {
                    if (_predicate != null) // conditions can be false
                    {
                        if (_predicate(p) == false)
                            continue;
                    }
                    // okay, condition passed
                    _selectionfiltered_LEVEL2.Add(p.ProductInstallGuid, p);
                    _versionfiltered_LEVEL3.Add(p.ProductInstallGuid, p);
                }
            }
            ApplyVersionFiltering();
            ApplyUserFiltering();
        }

        public Filter Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Filters are compared by Key, so setting a filter with the same key does nothing.
                if (Filter.Key != value.Key)
                {
                    _filter = value;
                    _filterchanged = true;
                    ApplyUserFiltering();
                }
            }
        }

        public Alvovio.Installation.Xml.ProductType AllowedProductTypeFlags
        {
            get
            {
                return _typeVisibility;
            }
        }



        public Alvovio.Installation.Xml.ProcessorType AllowedProductPlatformFlags
        {
            get
            {
                return _platformVisibility;
            }
        }

        public bool ShowAllVersions
        {
            get
            {
                return _showallversions;
            }
            set
            {
                // No change check is made: every set rebuilds the version layer and then both user
                // layers.
                _showallversions = value;
                ApplyVersionFiltering();
                _searchstringchanged = true; // force filtering next step
                _filterchanged = true; // force filtering next step
                ApplyUserFiltering();
            }
        }

        public string SearchString
        {
            get
            {
                return _search;
            }
            set
            {
                // Only a changed string triggers filtering again.
                if (_search.Equals(value) == false)
                {
                    _search = value;
                    _searchstringchanged = true;
                    ApplyUserFiltering();
                }
            }
        }

        public ProductSearchField SearchFields
        {
            get
            {
                return _searchfields;
            }
            set
            {
                // Refiltering picks up the new fields because _searchstringchanged is never reset
                // in ApplyUserFiltering, so the search layer is rebuilt on every call.
                _searchfields = value;
                ApplyUserFiltering();
            }
        }

        public bool SearchCaseSensitive
        {
            get
            {
                return _casesensitive;
            }
            set
            {
                _casesensitive = value;
                ApplyUserFiltering();
            }
        }

        /// <summary>
        /// Each of these properties returns the live internal dictionary, which later filtering
        /// clears or replaces.
        /// </summary>
        public IDictionary<Guid, Product> Unfiltered
        {
            get
            {
                return _unfiltered_LEVEL0;
            }
        }

        public IDictionary<Guid, Product> AfterVersionFilter
        {
            get
            {
                return _versionfiltered_LEVEL3;
            }
        }

        /// <summary>
        /// PlatformAndSelectionFiltered and AllrequiredFilters return the same selection-layer
        /// dictionary.
        /// </summary>
        public IDictionary<Guid, Product> PlatformAndSelectionFiltered
        {
            get
            {
                return _selectionfiltered_LEVEL2;
            }
        }

        /// <summary>
        /// When the search text is empty, this is the very same object as the category layer.
        /// </summary>
        public IDictionary<Guid, Product> AfterAllFilters
        {
            get
            {
                return _userfiltered_search_LEVEL5;
            }
        }

        public IDictionary<Guid, Product> AllrequiredFilters
        {
            get
            {
                return _selectionfiltered_LEVEL2;
            }
        }

        /// <summary>
        /// Only supersede links between products in the selection layer count. For example, if A
        /// supersedes B and both are selected, B is dropped; if B was filtered out earlier, A's
        /// link has no effect.
        /// </summary>
        private void ApplyVersionFiltering()
        {
            if (_showallversions == false)
            {
                _versionfiltered_LEVEL3.Clear();

                // have to remove products that are superseded
                HashSet<Guid> _superseded = new HashSet<Guid>();
                foreach (Product p in _selectionfiltered_LEVEL2.Values)
                {
                    foreach (Supersede s in p.Supersedes)
                    {
                        _superseded.Add(s.ProductInstallGuid);
                    }
                }

                foreach (Product p in _selectionfiltered_LEVEL2.Values)
                {
                    if (_superseded.Contains(p.ProductInstallGuid) == false)
                    {
                        _versionfiltered_LEVEL3.Add(p.ProductInstallGuid, p);
                    }
                }

            }
            else
            {
                // fall back, add all
                _versionfiltered_LEVEL3.Clear();
                foreach (Product p in _selectionfiltered_LEVEL2.Values)
                {
                    _versionfiltered_LEVEL3.Add(p.ProductInstallGuid, p);
                }
            }
        }

        /// <summary>
        /// The category layer is rebuilt only when _filterchanged is set; the search layer runs
        /// whenever _searchstringchanged is set, which is always after construction.
        /// </summary>
        private void ApplyUserFiltering()
        {
            if (_filterchanged)
            {
                _filterchanged = false;
                _userfiltered_category_LEVEL4.Clear();

                if (Filter.IsDefaultFilter == false)
                {
                    foreach (Product p in _versionfiltered_LEVEL3.Values)
                    {
                        // A product is kept if any one of its Filters equals the current Filter.
                        foreach (Alvovio.Installation.Xml.Filter f in p.Filters)
                        {
                            if (f.Equals(Filter))
                            {
                                _userfiltered_category_LEVEL4.Add(p.ProductInstallGuid, p);
                            }
                        }
                    }
                }
                else
                {
                    foreach (Product p in _versionfiltered_LEVEL3.Values)
                    {
                        _userfiltered_category_LEVEL4.Add(p.ProductInstallGuid, p);
                    }
                }
            }

            if (_searchstringchanged)
            {
                // With empty search text, no new dictionary is built; the category layer is reused
                // as the final view.
                if (SearchString != string.Empty)
                {
                    Dictionary<Guid, Product> filtered_after_search = new Dictionary<Guid, Product>();

                    foreach (Product p in _userfiltered_category_LEVEL4.Values)
                    {
                        if (ProductContainsSearchText(p, SearchString))
                        {
                            filtered_after_search.Add(p.ProductInstallGuid, p);
                        }
                    }
                    _userfiltered_search_LEVEL5 = filtered_after_search;
                }
                else
                {
                    _userfiltered_search_LEVEL5 = _userfiltered_category_LEVEL4;
                }
            }
        }

        /// <summary>
        /// Terms are combined with AND, and fields with OR: each term must appear in at least one
        /// enabled field. For example, "pump valve" matches a product named "Pump Control" whose
        /// description contains "valve". If case-insensitive, both sides are lower-cased.
        /// </summary>
        private bool ProductContainsSearchText(Product p, string searchstring)
        {
            SearchTerms terms = new SearchTerms(searchstring);
            bool casesensitivity = SearchCaseSensitive;
            bool found_all_terms = true;
            foreach (string sterm in terms)
            {
                bool found_this_term = false;
                string x = sterm;

                if (casesensitivity == false)
                {
                    x = x.ToLower();
                }

                if ((SearchFields & ProductSearchField.Version) == ProductSearchField.Version)
                {
                    string val = p.Version;
                    if (casesensitivity == false)
                    {
                        val = val.ToLower();
                    }
                    if (val.Contains(x))
                    {
                        found_this_term = true;
                    }
                }

                if ((SearchFields & ProductSearchField.Name) == ProductSearchField.Name)
                {
                    string val = p.Name;
                    if (casesensitivity == false)
                    {
                        val = val.ToLower();
                    }
                    if (val.Contains(x))
                    {
                        found_this_term = true;
                    }
                }

                if ((SearchFields & ProductSearchField.Description) == ProductSearchField.Description)
                {
                    string val = p.Description;
                    if (casesensitivity == false)
                    {
                        val = val.ToLower();
                    }
                    if (val.Contains(x))
                    {
                        found_this_term = true;
                    }
                }

                if ((SearchFields & ProductSearchField.InformationLinks) == ProductSearchField.InformationLinks)
                {
                    foreach (InformationLink l in p.InformationLinks)
                    {
                        string val = l.LinkText;
                        if (casesensitivity == false)
                        {
                            val = val.ToLower();
                        }
                        if (val.Contains(x))
                        {
                            found_this_term = true;
                        }
                    }
                }

                // Once any term misses, the result stays false, but the loop still checks the
                // remaining terms.
                found_all_terms &= found_this_term; // add all terms we have found in products
            }
            // If there are no terms, the result is true.
            return found_all_terms;
        }

        public static Hashtable GetInstalledOrSupersededByInstalledProducts()
        {
            return GetProductToIgnore(SimApplicationContext.Current.ProductListingManager.GetInstalledProducts(InstallState.IgnoreVersion));
        }


        public static Hashtable GetInstalledOrHigherProducts()
        {
            return GetProductToIgnore(SimApplicationContext.Current.ProductListingManager.GetInstalledProducts(InstallState.HigherVersion));
        }

        public static Hashtable GetInstalledOrSupersededByInstalledProducts(Dictionary<Guid, Product> installedProducts)
        {
            return GetProductToIgnore(installedProducts);
        }

        /// <summary>
        /// For each installed product, this adds its own GUID. It then adds every listed product in
        /// the same supersede tree, identified by the tree's top product, whose version is not
        /// higher. For example, with 2.1 installed in a tree, listed 2.0 is ignored but 3.0 is not.
        /// Both the key and the value are the GUID.
        /// </summary>
        public static Hashtable GetProductToIgnore(Dictionary<Guid, Product> installedProducts)
        {
            Hashtable ignored = new Hashtable();
            foreach (Product product_installed in installedProducts.Values)
            {
                if (!ignored.ContainsKey(product_installed.ProductInstallGuid))
                    ignored.Add(product_installed.ProductInstallGuid, product_installed.ProductInstallGuid);

                // Each installed product scans the whole listing, with two tree lookups per listed
                // product not yet ignored.
                foreach (Product p in SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values)
                {
                    if (!ignored.ContainsKey(p.ProductInstallGuid))
                    {
                        Product productInstalled = Dependencies.GetSupersedeTreeTopProduct(product_installed);
                        Product productRepo = Dependencies.GetSupersedeTreeTopProduct(p);
               
	                    // new Version throws if either version string is not a parsable version.
	                    if(productInstalled.ProductInstallGuid == productRepo.ProductInstallGuid 
                                && new Version(product_installed.Version) >= new Version(p.Version)
                                && !ignored.ContainsKey(p.ProductInstallGuid))
	                    {
		                    ignored.Add(p.ProductInstallGuid,p.ProductInstallGuid);
	                    }
                    }
                }
            }
            return ignored;
        }

        public static void SetIncompatibleWarning(Product productMe, bool disable, Product myIncompatibleProduct)
        {
            // The warning is placed on the other product. The key carries productMe's GUID and the
            // reason Incompatible, and the disable flag is passed through.
            ProductWarningKey key = new ProductWarningKey(String.Format("is incompatible with the product '{0}'", productMe.NameAndVersion), productMe.ProductInstallGuid, ProductWarningKey.WarningReason.Incompatible);
            DependencyWalker.SetProductWarning(myIncompatibleProduct, key, string.Format(UIStrings.Product_IncompatibleWith, productMe.NameAndVersion), disable);
        }

        public static void SetIncludedWarning(Product productMe, bool include, Product includedProduct)
        {
            // The key carries productMe's GUID and the reason IncludedInstall, and the included
            // product receives the warning.
            ProductWarningKey key = new ProductWarningKey("is included in product '" + productMe.NameAndVersion + "'", productMe.ProductInstallGuid, ProductWarningKey.WarningReason.IncludedInstall);
            DependencyWalker.SetProductWarning(includedProduct, key, String.Format(UIStrings.Included_In_Product, productMe.NameAndVersion), include);
        }

        public static void SetFIPSCompliant(Product productMe, bool disable)
        {
            // Unlike the two helpers above, this puts the warning on productMe itself, using the
            // same string for both the key text and the displayed message.
            ProductWarningKey key = new ProductWarningKey(UIStrings.FIPSWarningMessageForOldProducts, productMe.ProductInstallGuid, ProductWarningKey.WarningReason.Incompatible);
            DependencyWalker.SetProductWarning(productMe, key, UIStrings.FIPSWarningMessageForOldProducts, disable);
        }

        /// <summary>
        /// The numbering follows the layers: the level 2, 3 and 4 dictionaries each hold a subset
        /// of the one before.
        /// </summary>
        readonly Dictionary<Guid, Product>
            _unfiltered_LEVEL0 = new Dictionary<Guid, Product>(),
            _selectionfiltered_LEVEL2 = new Dictionary<Guid, Product>(),
            _versionfiltered_LEVEL3 = new Dictionary<Guid, Product>(),
            _userfiltered_category_LEVEL4 = new Dictionary<Guid, Product>();
        /// <summary>
        /// This is assigned rather than filled, and it may point at _userfiltered_category_LEVEL4.
        /// </summary>
        Dictionary<Guid, Product> _userfiltered_search_LEVEL5;

        string _search = string.Empty;
        ProductSearchField _searchfields;
        bool _casesensitive;

        bool _filterchanged = true;
        bool _searchstringchanged = true;

        /// <summary>
        /// This is the processor mask passed by the install, platform and hotfix factories.
        /// </summary>
        static readonly ProcessorType _currentPlatform = ProcessorType.X64 | ProcessorType.Any;
        /// <summary>
        /// It is stored and exposed through AllowedProductPlatformFlags; filtering in this class
        /// reads only the type mask and the predicate.
        /// </summary>
        ProcessorType _platformVisibility = ProcessorType.X64 | ProcessorType.Any;
        ProductType _typeVisibility = ProductType.Platform | ProductType.Standalone;

        Filter _filter = Filter.Default;
        bool _showallversions;

        Predicate<Product> _predicate;

        /// <summary>
        /// This is shared by every instance and overwritten by each factory that takes the
        /// installed collection.
        /// </summary>
        static ProductsCollection _productsInstalledOrSupersededByInstall;

        /// <summary>
        /// Masks and the predicate are set before the first filtering pass. The object initializers
        /// in the factories then run SearchFields and SearchCaseSensitive, and each of those
        /// filters the user layers again.
        /// </summary>
        public ProductFilter(IEnumerable<Product> products,
            ProductType typeflags,
            ProcessorType procflags,
            Predicate<Product> condition)
        {
            _typeVisibility = typeflags;
            _platformVisibility = procflags;
            _predicate = condition;
            SetProductsAndFilter(products);
        }
    }

    /// <summary>
    /// Splits search text on spaces outside double quotes; the quote marks toggle quoting and are
    /// not kept. For example, "big pump" the ab x gives ["big pump", "x"]: "the" is a stopword and
    /// "ab" is too short.
    /// </summary>
    class SearchTerms : List<string>
    {
        public SearchTerms(string searchstring)
        {
            // Stopwords are matched case-sensitively, so "The" is kept.
            List<string> stopwords = new List<string>() { "the", "and" };

            bool inquote = false;
            string term = string.Empty;

            foreach (char c in searchstring)
            {
                if (c == '"')
                {
                    inquote = !inquote; // toggle
                }
                else if ((c == ' ') && (inquote == false))
                {
                    // Terms ended by a space are dropped if empty, repeated, two characters or
                    // shorter, or a stopword.
                    if ((term != string.Empty) && (Contains(term) == false) && (term.Length > 2) && (stopwords.Contains(term) == false))
                    {
                        Add(term);
                    }
                    term = string.Empty;
                }
                else
                {
                    term += c.ToString();
                }
            }

            // The final term skips those checks apart from the duplicate test. A trailing space
            // therefore adds "", which any enabled field contains.
            if ((Contains(term) == false))
            {
                Add(term);
            }

        }
    }
}
