/*
 * Lists hot-fix products from a filter built once in the constructor, and keeps the shared
 * ComponentsToInstall set in step with the rows' check boxes. On first entry, InitializeView
 * clears the selection, runs an incompatibility lookup inside a busy dialog, then enables the
 * list, populates it and refreshes warnings. PopulateView creates one row per install guid and
 * shows or hides rows according to the filter. Until _loaded is set, it also applies the "select
 * all latest" check box, which resets the selection and, when checked, adds every filtered hot
 * fix. Check-box events go through ItemAdd or ItemRemove, which change the selection with list
 * events suppressed and then call UpdateSelectedProducts to recompute warnings, check states and
 * the Next button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using static Alvovio.Installation.InstallClasses.ProductsCollection;
using static Alvovio.Installation.InstallClasses.ProductsTree;
using Alvovio.Installation.InstallClasses.PL;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.WPF;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.UI
{
    public partial class HotFixesProductsView : BaseView
    {
        /// <summary>
        /// Row payload stored in each list item's Item; the column comparers built in the
        /// constructor are created with the member names Name, UpdatePriority and Version.
        /// </summary>
        class UpdateProductsViewListItem
        {
            public UpdateProductsViewListItem(String name, String version, ProductUpdatePriority updatepriority, string updateprioritytext)
            {
                Name = name;
                Version = version;
                UpdatePriority = updatepriority;
                UpdatePriorityText = updateprioritytext;
            }

            public string Name;
            public String Version;
            public String UpdatePriorityText;
            public ProductUpdatePriority UpdatePriority;
        }

        /// <summary>
        /// Raised from winButtonInstalledProducts_Click with that handler's own sender and
        /// arguments.
        /// </summary>
        public event EventHandler InstalledProductsClick;

        /// <summary>
        /// Built once in the constructor. AfterAllFilters decides which rows are visible, and
        /// Unfiltered is used to look up the product behind any row by its install guid.
        /// </summary>
        private readonly ProductFilter _productfilter;
        /// <summary>
        /// Set only by the Next button. Once it is true, InitializeView skips clearing and
        /// rebuilding, so coming back to this page keeps the earlier selection.
        /// </summary>
        private bool _isPageNavigated;
        /// <summary>
        /// Stays false until the first InitializeView finishes. While it is false, PopulateView
        /// applies the select-all check box, so later repopulations (verbose toggle, older
        /// versions) leave the selection alone.
        /// </summary>
        private bool _loaded;

        public override string PageTitle
        {
            get
            {
                return UIStrings.Product_HotFix;
            }
        }

        public override string HelpText
        {
            get
            {
                return UIStrings.Select_HotFix_Products;
            }
        }

        /// <summary>
        /// async void: awaiting the busy dialog returns control to the message loop, and everything
        /// after the await, including base.InitializeView, runs only once the lookup delegate has
        /// completed. Enter and Esc on the parent form map to Next and Cancel.
        /// </summary>
        public override async void InitializeView()
        {
            if (this.ParentForm != null)
            {
                this.ParentForm.AcceptButton = winButtonNext;
                this.ParentForm.CancelButton = winButtonCancel;
            }

            if (!this._isPageNavigated)
            {
                // This is the first clear; PopulateView calls the select-all handler because
                // _loaded is still false, and that handler clears the selection again and refills
                // it if the box is checked.
                SimWizardContext.Current.InstallManager.ComponentsToInstall.Clear();

                using (var bd = BusyDialog.Get(UIStrings.Initializing, BusyDialogType.Default))
                {
                    await bd.Execute(delegate
                    {
                        List<Product> disabledProducts;
                        DependencyWalker.LookupProductsIncompatibleWithInstalledProducts(((PartialProductListing)SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values, SimApplicationContext.Current.ProductListingManager.GetInstalledProducts().Values, out disabledProducts);
                    }, null, BusyDialogType.Default);

                    // The list was disabled in the constructor and is enabled only after the
                    // lookup has run.
                    EnableControls(true);

                    PopulateView();

                    this.UpdateSelectedProducts();

                    _loaded = true;
                }
            }

            base.InitializeView();
        }

        public override void CleanupView()
        {
        }

        public HotFixesProductsView()
        {
            // Product warnings are reset before the filter below is built from the same listing.
            SimApplicationContext.Current.ProductListingManager.ResetProductWarnings();

            InitializeComponent();
            // The skin colour replaces the colour set by the designer.
            productsListView.SelectedItemColor = SimSkin.Current.SelectedProductColor;
             

            // Name takes the remaining width, while priority (140) and version (100) are fixed,
            // matching ItemColumn2Width and ItemColumn3Width in PopulateView; version uses the
            // StringVersion compare type instead of plain text.
            this.productsListView.ListColumns.Add(new ListColumn(UIStrings.Name, UIStrings.TooltipProduct, new ListColumnStyle(SizeType.Percent, 100), new ItemComparer("Name")));
            this.productsListView.ListColumns.Add(new ListColumn(UIStrings.Update_Priority, UIStrings.TooltipUpdatePriority, new ListColumnStyle(SizeType.Absolute, 140), new ItemComparer("UpdatePriority")));
            this.productsListView.ListColumns.Add(new ListColumn(UIStrings.Version, UIStrings.TooltipVersion, new ListColumnStyle(SizeType.Absolute, 100), new ItemComparer("Version", SpecialItemCompareType.StringVersion)));

            // The initial sort is the priority column, selected by its display text, in descending
            // order.
            this.productsListView.CurrentSortBy = UIStrings.Update_Priority;
            this.productsListView.CurrentSortOrder = SortOrder.Descending;

            // GetHotfixes builds an equivalent filter from the same two inputs without needing a
            // view instance.
            this._productfilter = ProductFilter.CreateFilterForHotFixesSelection(((PartialProductListing)SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values, SimApplicationContext.Current.ProductListingManager.InstalledProducts);

            this._isPageNavigated = false;

            EnableControls(false);
        }
        
        protected override void OnHandleDestroyed(EventArgs e)
        {
        }

        private void EnableControls(bool enable)
        {
            productsListView.Enabled = enable;
        }

        public void ToggleVerbose()
        {
            Product.EnableVerboseWarnings = !Product.EnableVerboseWarnings;

            PopulateView();
        }

        private void PopulateView()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(PopulateView));
                return;
            }

            var allItems = new List<Controls.IListViewItem>();
            // Guids that already have a row are skipped, so repeated calls add only new products
            // and existing rows keep their original item data.
            foreach (Product product in _productfilter.AfterAllFilters.Values)
            {
                if (productsListView.ContainsItem(product.ProductInstallGuid))
                    continue;

                // Takes the maximum UpdatePriority among updates whose target product is
                // installed, configured and in Complete state. If there are none, DefaultIfEmpty
                // yields Recommended, so Max never sees an empty sequence.
                ProductUpdatePriority updatePriority = product.Updates.Where(p => p.Product.InstalledAndConfigured && p.Product.InstallState == InstallState.Complete).Select(p => p.UpdatePriority).DefaultIfEmpty(ProductUpdatePriority.Recommended).Max();

                // These widths match the column styles added in the constructor.
                ExpandableListViewItem newItem = new ExpandableListViewItem
                {
                    ItemColumn1Width = 240,
                    ItemColumn2Width = 140,
                    ItemColumn3Width = 100,
                    ShowCheckBox = true,
                    HideButtons = true
                };
                // Subscribed once per row, because rows are never recreated for the same guid.
                newItem.CheckChanged += expandableListViewItem_CheckChanged;

                // Any priority other than Critical is shown as Recommended text, while the stored
                // UpdatePriority keeps the real value for sorting.
                string priorityText = UIStrings.Update_Recommended;
                if (updatePriority == ProductUpdatePriority.Critical)
                {
                    priorityText = UIStrings.Update_Critical;
                }
                UpdateProductsViewListItem listItem = new UpdateProductsViewListItem(product.Name, product.Version, updatePriority, priorityText);
                newItem.Item = listItem;
                
                newItem.ItemKey = product.ProductInstallGuid;
                // The check handler ignores disabled rows.
                newItem.ItemEnabled = product.Enabled;
                newItem.ItemImage = GetProductIconImage(product);
                newItem.ItemColumn1Text = listItem.Name;
                newItem.ItemColumn2Text = listItem.UpdatePriorityText;
                newItem.ItemColumn3Text = listItem.Version;
                newItem.ItemDescriptionText = product.Description;
                foreach (Xml.InformationLink infoLink in product.InformationLinks)
                {
                    Controls.InformationLink newInfoLink = new Controls.InformationLink(infoLink.LinkText, infoLink.Url);
                    newItem.InformationLinks.Add(newInfoLink);
                }

                allItems.Add(newItem);
            }

            // All new rows are added in a single batch.
            productsListView.ItemsAddRange(allItems);

            // The second pass covers every row, including those from earlier calls; rows whose
            // guid has left AfterAllFilters are hidden rather than removed.
            foreach (ExpandableListViewItem item in productsListView.Items)
            {
                if (_productfilter.AfterAllFilters.ContainsKey(item.ItemKey))
                {
                    Product product = _productfilter.AfterAllFilters[item.ItemKey];

                    productsListView.SetItemVisibility(item.ItemKey, true);

                    //Update ListView item
                    ExpandableListViewItem eitem = (ExpandableListViewItem)item;

                    eitem.ShowWarning = product.Warnings.Count > 0;
                    eitem.WarningText = product.WarningsSummary;
                    // A severity below Incompatible gets the warning icon; Incompatible or above
                    // gets the error icon.
                    eitem.WarningIconType = (product.WarningsSeverity < ProductWarningKey.WarningReason.Incompatible ? WarningIconType.Warning16 : WarningIconType.Error16);

                    if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(item.ItemKey))
                    {
                        eitem.CheckBoxSelectChecked = true;
                    }
                    else
                    {
                        eitem.CheckBoxSelectChecked = false;
                    }
                }
                else
                {
                    productsListView.SetItemVisibility(item.ItemKey, false);
                }
            }

            // Runs only on the first population, applying the select-all default from the
            // designer.
            if (!_loaded)
                winCheckBoxSelectAllLatestHotFixes_CheckedChanged(this, EventArgs.Empty);

            productsListView.Refresh();
        }

        /// <summary>
        /// Uses the product's own icon or its disabled variant. Without an icon image, it falls
        /// back to the generic resource, converted to grayscale when the product is disabled.
        /// </summary>
        private Image GetProductIconImage(Product product)
        {
            if (product.Icon != null && product.Icon.Image != null)
            {
                if (product.Enabled)
                {
                    return product.Icon.Image;
                }
                else
                {
                    return product.Icon.DisabledImage;
                }
            }
            else
            {
                //default to a generic icon
                return product.Enabled
                           ? Alvovio.Installation.Properties.Resources.BrarezaProduct24
                           : ProductIcon.GetGrayScaleImage(Alvovio.Installation.Properties.Resources.BrarezaProduct24);
            }
        }

        /// <summary>
        /// Ignored while IgnoreEvents is set, which the selection methods do while they change
        /// checks themselves, so those changes do not re-enter here.
        /// </summary>
        private void expandableListViewItem_CheckChanged(object sender, EventArgs e)
        {
            if (productsListView.IgnoreEvents == false)
            {
                ExpandableListViewItem listviewitem = (ExpandableListViewItem)sender;

                if (listviewitem.ItemEnabled)
                {
                    if (listviewitem.CheckBoxSelectChecked)
                    {
                        Product addedProduct = _productfilter.Unfiltered[listviewitem.ItemKey];
                        ItemAdd(addedProduct);
                    }
                    else
                    {
                        Product removedProduct = _productfilter.Unfiltered[listviewitem.ItemKey];
                        ItemRemove(removedProduct);
                    }
                }
            }
        }

        /// <summary>
        /// A row is rewritten only when its enabled state differs from the product's, or when
        /// select-all is on and the row is enabled. For example, with select-all checked an enabled
        /// row becomes disabled (prod.Enabled &amp;&amp; !Checked). After unchecking, that row
        /// differs from prod.Enabled=true, so the next pass enables it again.
        /// </summary>
        private void UpdateListViewItem(Product prod)
        {
            var s = productsListView.TryGetItemByKey<ExpandableListViewItem>(prod.ProductInstallGuid);

            if (s != null && (s.ItemEnabled != prod.Enabled || (winCheckBoxSelectAllLatestHotFixes.Checked && s.ItemEnabled)))
            {
                // Here the warning flag follows the enabled state, unlike PopulateView, which uses
                // the warning count.
                s.ShowWarning = !prod.Enabled;
                s.WarningText = prod.WarningsSummary;
                s.WarningIconType = (prod.WarningsSeverity < ProductWarningKey.WarningReason.Incompatible ? WarningIconType.Warning16 : WarningIconType.Error16);
                s.ItemImage = this.GetProductIconImage(prod);
                s.ItemEnabled = prod.Enabled && !winCheckBoxSelectAllLatestHotFixes.Checked;
                s.CheckBoxVisibleAlways = true;
                s.UpdateInfoWarnings();
            }
        }

        /// <summary>
        /// Acts only when the guid is selected, and passes the Components, ParentProducts and
        /// Dependencies remove flags; UpdateSelectedProducts then resyncs every row's check.
        /// </summary>
        private void ItemRemove(Product removed)
        {
            this.Cursor = Cursors.WaitCursor;
            productsListView.IgnoreEvents = true;

            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(removed.ProductInstallGuid))
            {
                using (PerformanceLogger.Start("Remove item"))
                    SimWizardContext.Current.InstallManager.ComponentsToInstall.Remove(removed.ProductInstallGuid, RemoveFlags.Components | RemoveFlags.ParentProducts | RemoveFlags.Dependencies);

                UpdateSelectedProducts();
            }

            productsListView.IgnoreEvents = false;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Acts only when the guid is not selected, and adds it through InstallHotfixes using the
        /// same installed-product predicate as select-all.
        /// </summary>
        private void ItemAdd(Product added)
        {
            this.Cursor = Cursors.WaitCursor;
            productsListView.IgnoreEvents = true;

            if (!SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(added.ProductInstallGuid))
            {
                using (PerformanceLogger.Start("Add item"))
                    InstallHotfixes(added);
                
                UpdateSelectedProducts();
            }

            productsListView.IgnoreEvents = false;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// The order is: clear warnings, recompute warnings (only when select-all is off), resync
        /// every row, then enable Next. Events stay suppressed throughout.
        /// </summary>
        private void UpdateSelectedProducts()
        {
            productsListView.PanelSuspendLayout();
            productsListView.IgnoreEvents = true;

            // Warnings are cleared only on available products, and any product holding the FIPS
            // old-product warning keeps all of its warnings.
            foreach (var item in this._productfilter.Unfiltered.Where(prod => prod.Value.Available))
            {
                if (!item.Value.Warnings.Any(w => w.Key.WarningType.Equals(UIStrings.FIPSWarningMessageForOldProducts)))
                    item.Value.Warnings.Clear();
            }

            // With select-all on, no per-product warnings are computed, since UpdateListViewItem
            // locks the rows.
            if (!winCheckBoxSelectAllLatestHotFixes.Checked)
            {
                using (var pl = PerformanceLogger.Start("Set warnings"))
                {
                    foreach (var prod in this._productfilter.Unfiltered.Values)
                    {
                        Product incompatibility;

                        // The first matching rule wins: incompatible with the selection or with
                        // installed products; itself selected (included in its root); superseded
                        // by a selected product; or, per the next two rules, conflicting with a
                        // selected product through supersedes or dependencies.
                        if ((incompatibility = SimWizardContext.Current.InstallManager.ComponentsToInstall.IsIncompatible(prod)) != null
                        ||  (incompatibility = SimApplicationContext.Current.ProductListingManager.InstalledProducts.IsIncompatible(prod)) != null)
                            ProductFilter.SetIncompatibleWarning(incompatibility, true, prod);
                        else if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(prod.ProductInstallGuid))
                        {
                            // A null root leaves the product without an included warning.
                            var parent = SimWizardContext.Current.InstallManager.ComponentsToInstall.GetRoot(prod.ProductInstallGuid);
                            if (parent != null)
                                ProductFilter.SetIncludedWarning(parent, true, prod);
                        }
                        else if ((incompatibility = SimWizardContext.Current.InstallManager.ComponentsToInstall.GetSupersede(prod)) != prod)
                            ProductFilter.SetIncludedWarning(incompatibility, true, prod);
                        else if ((incompatibility = prod.Supersedes.Select(s => s.Product)
                            .Where(p => prod.Updates.All(u => p.Updates.All(u2 => u2.ProductInstallGuid != u.ProductInstallGuid)))
                            .Union(
                                prod.Updates.SelectMany(u => u.Product.Supersedes.Select(s => s.Product))
                            ).FirstOrDefault(s => SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(s.ProductInstallGuid))) != null)
                            ProductFilter.SetIncompatibleWarning(incompatibility, true, prod);
                        else if ((incompatibility = prod.Dependencies.Select(dep => SimWizardContext.Current.InstallManager.ComponentsToInstall
                            .FirstOrDefault(ci => dep.Product.ContainsInSupersedes(ci.ProductInstallGuid) || dep.Product.ContainsIncompatible(ci.ProductInstallGuid) || (dep.Product.IsUpdate && dep.Product.Updates.Any(u => u.Product.ContainsInSupersedes(ci.ProductInstallGuid))))
                        ).FirstOrDefault(superseded => superseded != null)) != null)
                            ProductFilter.SetIncompatibleWarning(incompatibility, true, prod);
                    }
                }
            }

            using (var pl = PerformanceLogger.Start("Update items"))
            {
                // Hidden rows are refreshed too, because the loop covers all items and looks each
                // one up in Unfiltered.
                foreach (var item in productsListView.Items.OfType<ExpandableListViewItem>())
                {
                    Product prod = this._productfilter.Unfiltered[item.ItemKey];

                    UpdateListViewItem(prod);

                    item.CheckBoxVisibleAlways = true;
                    // Removing with flags can drop other products, so every row's check is
                    // resynced from the selection here.
                    item.CheckBoxSelectChecked = SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(item.ItemKey);
                }
            }

            productsListView.PanelResumeLayout(true);
            productsListView.IgnoreEvents = false;

            // Next is enabled only while at least one component is selected.
            winButtonNext.Enabled = (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0);
        }

        private void winButtonConfirmInstall_Click(object sender, EventArgs e)
        {
            // Set before navigating so that a later InitializeView keeps the current selection.
            this._isPageNavigated = true;
            NavigateWizard(WizardStepEventArgs.Next);
        }

        private void winCheckBoxShowAllOlderHotFixesVersions_CheckedChanged(object sender, EventArgs e)
        {
            // The filter changes first; PopulateView then adds new rows and hides dropped ones,
            // and warnings are recomputed afterwards.
            _productfilter.ShowAllVersions = winCheckBoxShowAllOlderHotFixesVersions.Checked;
            PopulateView();
            UpdateSelectedProducts();
        }

        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            // A Cancel DialogResult on the button and form is reset to None, so the form stays
            // open and the wizard handles the cancellation.
            if (winButtonCancel.DialogResult == DialogResult.Cancel)
            {
                //set DialogResult to InvalidResult to keep Form from closing
                winButtonCancel.DialogResult = DialogResult.None;
                this.ParentForm.DialogResult = DialogResult.None;
            }

            NavigateWizard(WizardStepEventArgs.Cancel);
        }

        private void winButtonInstalledProducts_Click(object sender, EventArgs e)
        {
            if (InstalledProductsClick != null)
                InstalledProductsClick(sender, e);            
        }

        private void winCheckBoxSelectAllLatestHotFixes_CheckedChanged(object sender, EventArgs e)
        {
            // The warning panel is shown only when select-all is off.
            pnlWarnAllLatest.Visible = !winCheckBoxSelectAllLatestHotFixes.Checked;

            // Every toggle discards the current selection, including products picked by hand.
            SimWizardContext.Current.InstallManager.ComponentsToInstall.Clear();

            if (winCheckBoxSelectAllLatestHotFixes.Checked)
                InstallHotfixes(this._productfilter.AfterAllFilters.Values);

            UpdateSelectedProducts();
        }

        /// <summary>
        /// Works without a view instance by building a fresh filter from the listing and installed
        /// products.
        /// </summary>
        public static IEnumerable<Product> GetHotfixes()
        {
            return ProductFilter.CreateFilterForHotFixesSelection(((PartialProductListing)SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values, SimApplicationContext.Current.ProductListingManager.InstalledProducts).AfterAllFilters.Values;
        }

        public static void InstallHotfixes(IEnumerable<Product> hotfixes)
        {
            // Adds the hot fixes from highest to lowest VersionValue, with a predicate that is
            // false when the installed products contain or supersede the guid of p.Product.
            SimWizardContext.Current.InstallManager.ComponentsToInstall.AddRange(
                    hotfixes.OrderByDescending(p => p.VersionValue),
                    p => !SimApplicationContext.Current.ProductListingManager.InstalledProducts.ContainsOrSuperseded(p.Product.ProductInstallGuid)
            );
        }

        /// <summary>
        /// Single-product form of the method above, using the same predicate and no ordering.
        /// </summary>
        public static void InstallHotfixes(Product hotfix)
        {
            SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(hotfix,
                    p => !SimApplicationContext.Current.ProductListingManager.InstalledProducts.ContainsOrSuperseded(p.Product.ProductInstallGuid)
            );
        }
    }
}
