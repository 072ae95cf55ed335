/*
 * Selects a batch of products by adding each requested product and, through a DependencyHandler
 * sharing the selection collection, the dependencies it needs. The handler's ItemAdd event feeds
 * back into dependencies_ItemAdd, which appends to the selection and marks included and
 * incompatible products. The selection therefore grows while AddDependencies is still running.
 * Only ItemAdd is subscribed, so the handler's removal, enable, disable and set events reach no
 * handler here.
 */
using System;
using System.Collections.Generic;
using Alvovio.Installation.Automation;
using Alvovio.Installation.Context;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation
{
    internal class DependencySelector
    {
        private readonly ProductFilter _productfilter;
        private readonly DependencyHandler _dependencies;
        private bool _enforceCompatibilityWithInstalled;

        private ProductsCollection _selectedProducts = new ProductsCollection(ProductsTree.ReturnMode.Normal);
        /// <summary>
        /// The handler built in the constructor keeps the collection that was current then; a
        /// collection assigned here later is not passed to it.
        /// </summary>
        public ProductsCollection SelectedProducts
        {
            get { return _selectedProducts; }
            set { _selectedProducts = value; }
        }

        public DependencySelector(ProductFilter filter)
        {
            if (filter == null)
                throw new ArgumentNullException("ProductFilter cannot be null.");

            _productfilter = filter;
            // Available products are every product in the listing, and automatic selection of the
            // latest group entry is on.
            _dependencies = new DependencyHandler(_selectedProducts, (Context.SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values, true);
            _dependencies.ItemAdd += dependencies_ItemAdd;
        }

        internal void SetIgnoreImpliciteDependencies()
        {
            _dependencies.IgnoreImpliciteDependencies = true;
        }

        public bool SelectProducts(IEnumerable<Product> products, bool enforceCompatibilityWithInstalled)
        {
            // Stored for the whole batch, so the ItemAdd handler also applies it to dependencies
            // added along the way.
            _enforceCompatibilityWithInstalled = enforceCompatibilityWithInstalled;

            //disable warning to user about selection changes (if any) through that notification
            bool dependencyWarning = Convert.ToBoolean(SimRegistry.GetSimSetting(SimConfigurationSetting.DependencyCheckedNotification));
            SimRegistry.SetSimSetting(SimConfigurationSetting.DependencyCheckedNotification, false);

            try
            {
                //disable products that are incompatible with something already installed
                if (_enforceCompatibilityWithInstalled)
                {
                    // Runs before any selection, so products that conflict with installed ones are
                    // already marked when requested products and their dependencies are added.
                    _dependencies.DisableSelectionOfIncompatibleWithInstalledProducts();
                }

                foreach (Product prod in products)
                {
                    SelectProduct(prod);
                }

                //validate
                if (_enforceCompatibilityWithInstalled)
                {
                    if (!_dependencies.CheckCompatibilityOfSelectedWithInstalledProducts())
                        return false;
                }
                return true;
            }
            finally
            {
                SimRegistry.SetSimSetting(SimConfigurationSetting.DependencyCheckedNotification, dependencyWarning);
            }
        }

        private void SelectProduct(Product prod)
        {
            //product result will be modified by can select check, so keep copy
            Product prodCopy = prod;
            // A requested product must be in the filter's unfiltered set and not yet selected;
            // disabled products are reported and skipped.
            if (_productfilter.Unfiltered.ContainsKey(prod.ProductInstallGuid))
            {
                if (!_selectedProducts.Contains(prod.ProductInstallGuid))
                {
                    if (prodCopy.Enabled)
                    {
                        // The product is added through the same handler that dependencies use,
                        // before they are resolved, so groups satisfied by its own components
                        // count as selected.
                        dependencies_ItemAdd(this, new DependencyItemEventArgs(prod.ProductInstallGuid));

                        _dependencies.AddDependencies(prodCopy);
                    }
                    else
                    {
                        Output.ReportWarning(string.Format("Could not add product '{0}' because it cannot be selected: {1}", prodCopy, prodCopy.WarningsSummary));
                    }
                }
            }
            else
            {
                //The product is not available at all
                Output.ReportWarning(string.Format("Could not add product '{0}' because it is not available for selection (it may already be installed)", prodCopy));
            }
        }

        private void dependencies_ItemAdd(object sender, DependencyItemEventArgs e)
        {
            // Only the first GUID of the event is used.
            Product prod = this._productfilter.Unfiltered[e.ProductGuid];
            
            if (!_selectedProducts.Contains(prod.ProductInstallGuid))
            {
                Output.ReportInfo(string.Format("Added product '{0}'", prod));
                _selectedProducts.Add(prod);
            }

            if (_enforceCompatibilityWithInstalled)
            {
                _dependencies.DisableIncompatibleProducts(prod);
            }
            // Included-product warnings are applied even when the product was already selected,
            // and regardless of the compatibility flag.
            _dependencies.DisableIncludedProducts(prod);
        }
    }
}
