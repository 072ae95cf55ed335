/*
 * Lets the user pick products to install from the product listing, then checks the machine before
 * moving to the next wizard step. The category and type drop-downs, the search box and the
 * older-versions checkbox all write into one shared ProductFilter, and each change ends in
 * PopulateView. PopulateView builds list items in parallel for filtered products that have no item
 * yet, hides the ones that are filtered out, and then calls UpdateSelectedProducts. Ticking a box
 * adds the product and its related entries to the install manager's ComponentsToInstall, or
 * removes them; warnings and check states are then worked out again for every product.
 * productsListView.IgnoreEvents is raised while code changes selections itself, so those changes
 * do not run the handlers again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.Properties;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.WPF;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.UI
{
    public class InstallNewProductsView : BaseView
    {
        /// <summary>
        /// Created once in the constructor from the listing's products and the installed products.
        /// Filter, SearchString and ShowAllVersions are written by the controls, and PopulateView
        /// reads AfterAllFilters. Unfiltered is the lookup by install guid that the check handler,
        /// the warning pass and the item updates use.
        /// </summary>
        private readonly ProductFilter _productfilter;

        /// <summary>
        /// Set while a Search loop is running, so that keystrokes during the wait only set _changed
        /// and do not start a second loop.
        /// </summary>
        private bool _started;
        /// <summary>
        /// Set by every call to Search; while it keeps turning true, the running loop waits another
        /// full delay.
        /// </summary>
        private bool _changed;

        /// <summary>
        /// Length of one debounce wait, in milliseconds, passed to Task.Delay in Search.
        /// </summary>
        private const int SearchDealy = 500;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private Xceed.Editors.WinTextBox winTextBoxSearch;
        private Xceed.Editors.WinButton winButtonConfirmInstall;
        private Alvovio.Installation.UI.Controls.DropDown dropDownFilterType;
        private Alvovio.Installation.UI.Controls.DropDown dropDownFilter;
        private System.Windows.Forms.Label labelAvailableProducts;
        private Xceed.Editors.WinButton winButtonCancel;
        private Alvovio.Installation.UI.Controls.ListView productsListView;
        private Xceed.Editors.WinCheckBox winCheckBoxShowOlderVersions;

        public override string PageTitle => UIStrings.Install_New_Products;


        public event EventHandler InstalledProductsClick;

        public override string HelpText => UIStrings.Products_Not_Installed;

        public override void CleanupView()
        {
        }

        /// <summary>
        /// Runs each time the page is shown. The parent form's AcceptButton and CancelButton make
        /// Enter confirm and Escape cancel. The controls that the constructor disabled are enabled
        /// again. PopulateView is async void, so base.InitializeView may run before the list is
        /// filled.
        /// </summary>
        public override async void InitializeView()
        {
            if (ParentForm != null)
            {
                ParentForm.AcceptButton = winButtonConfirmInstall;
                ParentForm.CancelButton = winButtonCancel;
            }

            EnableControls(true);

            // Suites are shown first only on a fresh start: for example, with nothing selected yet
            // and one Suite product in the listing, the Suites filter is picked. Once anything is
            // selected, the current filter is kept.
            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count==0 && suitesAvailable(_productfilter.Unfiltered.Values))
            {
                doFilterForSuites();
            }
            else
            {
                PopulateView();
            }

            base.InitializeView();
        }

        /// <summary>
        /// The column widths, 140 for Type and 100 for Version, match the item column widths that
        /// PopulateViewImpl sets. The Name column takes the rest of the width.
        /// </summary>
        public InstallNewProductsView()
        {
            InitializeComponent();

            productsListView.SelectedItemColor = SimSkin.Current.SelectedProductColor;
            
            dropDownFilterType.ButtonText = UIStrings.Filter;
            dropDownFilter.ButtonText = UIStrings.FilterBy;

            productsListView.ListColumns.Add(new ListColumn(UIStrings.Name, UIStrings.TooltipProduct, new ListColumnStyle(SizeType.Percent, 100), new ItemComparer("Name")));
            productsListView.ListColumns.Add(new ListColumn(UIStrings.Type, UIStrings.TooltipType, new ListColumnStyle(SizeType.Absolute, 140), new ItemComparer("ProductType")));
            productsListView.ListColumns.Add(new ListColumn(UIStrings.Version, UIStrings.TooltipVersion, new ListColumnStyle(SizeType.Absolute, 100), new ItemComparer("Version", SpecialItemCompareType.StringVersion)));

            // Replaces the designer's descending sort with ascending order by name.
            productsListView.CurrentSortBy = UIStrings.Name;
            productsListView.CurrentSortOrder = System.Windows.Forms.SortOrder.Ascending;

            // Placeholder text. TextChanged skips this exact text, and Search skips any text while
            // the font is italic.
            winTextBoxSearch.TextBoxArea.Text = UIStrings.Search;

            winTextBoxSearch.Enter += winTextBoxSearch_Enter;
            winTextBoxSearch.Leave += winTextBoxSearch_Leave;
            winTextBoxSearch.TextBoxArea.TextChanged += winTextBoxSearch_TextChanged;

            // initialize drop down menu controls
            dropDownFilter.Items.Add(FilterCategory.Default.Name);
            
            // The category entries come after the default entry, so index 0 always means no
            // category.
            foreach (FilterCategory category in SimApplicationContext.Current.ProductListingManager.ProductListing.Filters.FilterCategories.Values)
            {
                dropDownFilter.Items.Add(category.Name);
            }

            // Only the default type is offered at first; dropDownFilter_SelectedItemChanged
            // refills this list for each category.
            dropDownFilterType.Items.Add(Filter.Default.Name);

            // The starting selections are made before the handlers are attached below, so they run
            // no handler while _productfilter is still unassigned.
            dropDownFilter.SelectedItem = dropDownFilter.Items[0];
            dropDownFilterType.SelectedItem = dropDownFilterType.Items[0];

            dropDownFilter.SelectedItemChanged += dropDownFilter_SelectedItemChanged;
            dropDownFilterType.SelectedItemChanged += dropDownFilterType_SelectedItemChanged;

            // Must come after the drop-downs are filled, and must be ready before any handler that
            // reads it can run.
            _productfilter = ProductFilter.CreateFilterForInstallSelection(SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values, SimApplicationContext.Current.ProductListingManager.InstalledProducts);

            // The controls stay disabled until InitializeView enables them.
            EnableControls(false);
        }

        /// <summary>
        /// The empty override does not call the base method, so the HandleDestroyed event is not
        /// raised from this view.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
        }

        /// <summary>
        /// The confirm and cancel buttons are left alone. UpdateSelectedProducts enables or
        /// disables confirm based on how many components are selected.
        /// </summary>
        private void EnableControls(bool enable)
        {
            productsListView.Enabled = enable;
            dropDownFilter.Enabled = enable;
            dropDownFilterType.Enabled = enable;
            winTextBoxSearch.Enabled = enable;
            winCheckBoxShowOlderVersions.Enabled = enable;
        }
        /// <summary>
        /// Toggles the verbose mode for products
        /// </summary>
        public void ToggleVerbose()
        {
            // The flag is static, so it changes warning output for every Product. The list is then
            // rebuilt so the items show the new setting.
            Product.EnableVerboseWarnings = !Product.EnableVerboseWarnings;
            PopulateView();
        }

        /// <summary>
        /// Stops at the first Suite it finds; an empty sequence gives false.
        /// </summary>
        private bool suitesAvailable(IEnumerable<Product> products)
        {
            foreach (var product in products)
            {
                if (product.ProductType == ProductType.Suite)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// IgnoreEvents lets dropDownFilterType_SelectedItemChanged update the filter without
        /// repopulating for each change in between, so the list is built only once, at the end. The
        /// category is chosen first because choosing it refills the type list that is searched
        /// next.
        /// </summary>
        private void doFilterForSuites()
        {
            this.productsListView.IgnoreEvents = true;

            //find index for first suite filter
            int index = 0;
            // Stays 0, the default filter, when no category is found or no type entry matches.
            int filterIdx = 0;
            foreach (object item in dropDownFilter.Items)
            {
                if (String.Compare(UIStrings.Product_Type, item.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    break;
                }
                ++index;
            }
            // When nothing matches, the index ends equal to Count. For example, with 3 entries and
            // no match it is 3, and the default entry 0 is used.
            if (index >= dropDownFilter.Items.Count)
            {
                index = 0;
            }
            dropDownFilter.SelectedItem = dropDownFilter.Items[index];

            //find index for all suites
            if (index != 0)
            {
                // Searched only when the product-type category was found. By this point the type
                // list holds that category's filters.
                foreach (object item in dropDownFilterType.Items)
                {
                    if (String.Compare(UIStrings.Suites, item.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        break;
                    }
                    ++filterIdx;
                }
                if (filterIdx >= dropDownFilterType.Items.Count)
                {
                    filterIdx = 0;
                }
            }
            dropDownFilterType.SelectedItem = dropDownFilterType.Items[filterIdx];

            this.productsListView.IgnoreEvents = false;
            PopulateView();
        }

        /// <summary>
        /// Rebuilds the type list for the newly chosen category: the default filter first, then
        /// that category's filters. Resetting to entry 0 keeps the type selection valid, because
        /// the type handler looks up the filter from both drop-down texts.
        /// </summary>
        private void dropDownFilter_SelectedItemChanged(object sender, EventArgs e)
        {
            dropDownFilterType.Items.Clear();
            dropDownFilterType.Items.Add(Filter.Default.Name);
            foreach (Filter filter in SimApplicationContext.Current.ProductListingManager.ProductListing.Filters.GetFiltersByName(dropDownFilter.SelectedItemText))
            {
                dropDownFilterType.Items.Add(filter.Name);
            }
            dropDownFilterType.SelectedItem = dropDownFilterType.Items[0];
        }

        /// <summary>
        /// Clearing the placeholder raises TextChanged with an empty string, which starts Search.
        /// The font is regular by the time the wait ends, so an empty search is applied and the
        /// list is rebuilt.
        /// </summary>
        private void winTextBoxSearch_Enter(object sender, EventArgs e)
        {
            if (winTextBoxSearch.TextBoxArea.Text == UIStrings.Search)
            {
                winTextBoxSearch.TextBoxArea.Text = string.Empty;
                winTextBoxSearch.TextBoxArea.Font = new Font(winTextBoxSearch.TextBoxArea.Font,
                    FontStyle.Regular);
                winTextBoxSearch.ForeColor = SystemColors.WindowText;
            }
        }

        /// <summary>
        /// The italic font is set before the placeholder text. Any Search still waiting then sees
        /// italic and skips, and the TextChanged raised by the placeholder is ignored.
        /// </summary>
        private void winTextBoxSearch_Leave(object sender, EventArgs e)
        {
            if (winTextBoxSearch.TextBoxArea.Text == string.Empty)
            {
                winTextBoxSearch.TextBoxArea.Font = new Font(winTextBoxSearch.TextBoxArea.Font,
                    FontStyle.Italic);
                winTextBoxSearch.ForeColor = SystemColors.ControlDark;
                winTextBoxSearch.TextBoxArea.Text = UIStrings.Search;

            }
        }

        /// <summary>
        /// The filter is always updated, even while IgnoreEvents is set; only the rebuild is held
        /// back.
        /// </summary>
        private void dropDownFilterType_SelectedItemChanged(object sender, EventArgs e)
        {
            _productfilter.Filter = SimApplicationContext.Current.ProductListingManager.ProductListing.Filters
                .GetFilterByName(dropDownFilter.SelectedItemText, dropDownFilterType.SelectedItemText);

            if (!productsListView.IgnoreEvents)
            {
                PopulateView();
            }
        }

        /// <summary>
        /// Debounces typing. With a keystroke at 0 ms and another at 300 ms, the first wait ends at
        /// 500 ms with _changed true, so the loop waits until 1000 ms and then applies the search.
        /// The search is applied 500 to 1000 ms after the last keystroke. The awaits resume on the
        /// UI thread, so the two flags are not read and written at the same time.
        /// </summary>
        private async Task Search()
        {
            _changed = true;

            if (_started)
            {
                return;
            }

            _started = true;

            try
            {
                while (_changed)
                {
                    _changed = false;

                    await Task.Delay(SearchDealy);
                }

                // An italic font means the placeholder is showing, so no search is applied.
                if (winTextBoxSearch.TextBoxArea.Font.Style != FontStyle.Italic)
                {
                    _productfilter.SearchString = winTextBoxSearch.TextBoxArea.Text;
                    PopulateView();
                }
            }
            catch
            {
                //ignore search failures
            }

            // Reset after the try, so a failed search does not block later ones.
            _started = false;
        }

        private void winTextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            if (winTextBoxSearch.TextBoxArea.Text != UIStrings.Search)
            {
                // Not awaited: each keystroke returns at once, and only the loop that is already
                // running goes on.
                Search();
            }
        }

        /// <summary>
        /// Items are created once per product and kept; later passes only change which are visible
        /// and how they are marked. Progress is reported as the stages finish.
        /// </summary>
        private async Task PopulateViewImpl()
        {
            using (var overallProgress = Progress.GetProgress(1))
            using (PerformanceLogger.Start("Populate view"))
            {
                overallProgress.SetStepsCount(6);

                var installNewProductsListViewItems = new List<IListViewItem>();

                // Items are built only when some filtered product, other than a migration wizard,
                // has no list item yet. A pass that only narrows the filter skips straight to the
                // visibility step.
                if (_productfilter.AfterAllFilters.Values.Any(p => !productsListView.ContainsItem(p.ProductInstallGuid) && !(p.ProductType == ProductType.MigrationWizard)))
                {
                    using (var createItemsProgress = Progress.GetProgress(1))
                    {
                        createItemsProgress.SetStepsCount(_productfilter.AfterAllFilters.Values.Count);

                        using (PerformanceLogger.Start("Create items"))
                        {
                            // Runs on the thread pool across all processors, so the busy dialog
                            // keeps painting. The shared result list is filled under a lock
                            // because List is not thread-safe.
                            await Task.Run(() => Parallel.ForEach(_productfilter.AfterAllFilters.Values, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, (product) =>
                            {
                                createItemsProgress.Increment();

                                // A migration wizard is offered only when it is newer than the
                                // installed product version. For example, version 8.5.1 against an
                                // installed 8.6 gives 8.5.1 <= 8.6, so it is skipped. When no
                                // version setting exists, the wizard is kept.
                                if (product.ProductType == ProductType.MigrationWizard)
                                {
                                    var simVer = SimRegistry.GetSimSetting(SimSetting.ProductVersion);
                                    //don't offer to install product if it is less(or equals) than current
                                    if (simVer != null)
                                    {
                                        var ver = new Version(product.Version);
                                        var curr = new Version(simVer.ToString());
                                        if (ver <= curr)
                                            return;
                                    }
                                }

                                // Checked again for each product, because the outer test only
                                // showed that at least one product has no item.
                                if (!productsListView.ContainsItem(product.ProductInstallGuid))
                                {
                                    var expandableListViewItem = new ExpandableListViewItem();
                                    expandableListViewItem.ItemColumn1Width = 340;
                                    expandableListViewItem.ItemColumn2Width = 140;
                                    expandableListViewItem.ItemColumn3Width = 100;
                                    expandableListViewItem.ItemImage = GetProductIconImage(product);
                                    expandableListViewItem.ShowCheckBox = true;
                                    expandableListViewItem.HideButtons = true;

                                    expandableListViewItem.CheckChanged +=
                                        expandableListViewItem_CheckChanged;

                                    var productType = Utils.GetProductTypeString(product);

                                    var item = new ProductsViewListItem(product.Name,
                                        product.Version, productType);

                                    expandableListViewItem.Item = item;
                                    expandableListViewItem.ItemKey = product.ProductInstallGuid;
                                    expandableListViewItem.ItemColumn1Text = item.Name;

                                    expandableListViewItem.ItemColumn2Text = item.ProductType;
                                    expandableListViewItem.ItemColumn3Text = item.Version;
                                    expandableListViewItem.ItemDescriptionText = product.Description;

                                    // Several workers add to the list at the same time.
                                    lock (installNewProductsListViewItems)
                                    {
                                        installNewProductsListViewItems.Add(expandableListViewItem);
                                    }
                                }
                            }));
                        }
                    }
                }

                await overallProgress.IncrementAsync();

                // Layout is suspended while items are added and their visibility changes, so the
                // panel does not redo layout for every item.
                productsListView.PanelSuspendLayout();

                using (PerformanceLogger.Start("Add items to panel"))
                {
                    // Keys are filtered again in case another PopulateView, which can overlap this
                    // one, added the same items during the awaited creation.
                    productsListView.ItemsAddRange(installNewProductsListViewItems.Where(i => !productsListView.ContainsItem(i.ItemKey)).ToList());
                }

                await overallProgress.IncrementAsync();

                using (PerformanceLogger.Start("Visible items"))
                {
                    // Items are never removed; those outside AfterAllFilters are hidden. Clearing
                    // a search makes the hidden ones visible again without creating anything new.
                    foreach (IListViewItem item in productsListView.Items)
                    {
                        item.Visible = _productfilter.AfterAllFilters.ContainsKey(item.ItemKey);
                    }
                }

                // The FIPS pass below runs only when FIPS is enabled and the installed platform is
                // older than Smp80Version.
                var platformVersion =
                    SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(
                        SimApplicationContext.Current.ProductListingManager.InstalledProducts,
                        true);
                
                if (Utils.IsFipsEnabled() && platformVersion < Utils.Smp80Version)
                {
                    using (PerformanceLogger.Start("Set FIPS warnings"))
                    {
                        // Covers every product, not just the filtered ones. UpdateSelectedProducts
                        // later keeps the warnings of any product that has a warning of the FIPS
                        // old-products type.
                        foreach (var product in _productfilter.Unfiltered)
                        {
                            if (!product.Value.FIPSCompliant)
                            {
                                bool state;

                                try
                                {
                                    // A one-product collection is checked for a platform entry
                                    // below Smp80Version. If building or reading it throws, the
                                    // product is marked anyway.
                                    state = new ProductsCollection(ProductsTree.ReturnMode.Normal) {product.Value}
                                        .Any(p => p.ProductType == ProductType.Platform &&
                                                  p.VersionValue < Utils.Smp80Version);
                                }
                                catch
                                {
                                    state = true;
                                }

                                if (state)
                                {
                                    ProductFilter.SetFIPSCompliant(product.Value, true);
                                }
                            }
                        }
                    }
                }

                // Resumed without forcing layout, because Refresh follows.
                productsListView.PanelResumeLayout(false);

                await overallProgress.IncrementAsync();

                using (PerformanceLogger.Start("Refresh items"))
                {
                    productsListView.Refresh();
                }

                await overallProgress.IncrementAsync();

                // Works out warnings and check states again for all items, including the ones just
                // created.
                UpdateSelectedProducts();

                await overallProgress.IncrementAsync();
            }
        }

        /// <summary>
        /// Shows the busy dialog until the rebuild finishes. Callers do not wait for it, so two
        /// rebuilds can overlap.
        /// </summary>
        private async void PopulateView()
        {
            using (BusyDialog.Get(UIStrings.Initializing))
            {
                await PopulateViewImpl();
            }
        }


        /// <summary>
        /// Uses the product's own icon when it has one, or the default resource otherwise. Disabled
        /// products get the disabled or grayscale version.
        /// </summary>
        private Image GetProductIconImage(Product product)
        {
            if (product.Icon != null && product.Icon.Image != null)
            {
                return product.Enabled ? product.Icon.Image : product.Icon.DisabledImage;
            }
            return product.Enabled ? Properties.Resources.BrarezaProduct24 : ProductIcon.GetGrayScaleImage(Properties.Resources.BrarezaProduct24);
        }

        /// <summary>
        /// Skipped while IgnoreEvents is set, which is the case while UpdateSelectedProducts sets
        /// check states itself, so those changes do not add or remove products again. Disabled
        /// items are ignored.
        /// </summary>
        private void expandableListViewItem_CheckChanged(object sender, EventArgs e)
        {
            if (!productsListView.IgnoreEvents)
            {
                var expandableListViewItem = (ExpandableListViewItem)sender;
                if (expandableListViewItem.ItemEnabled)
                {
                    if (expandableListViewItem.CheckBoxSelectChecked)
                    {
                        var moved = _productfilter.Unfiltered[expandableListViewItem.ItemKey];
                        ItemAdd(moved);
                    }
                    else
                    {
                        var moved = _productfilter.Unfiltered[expandableListViewItem.ItemKey];
                        ItemRemove(moved);
                    }
                }
            }
        }

        /// <summary>
        /// Changes the item only when its enabled state differs from the product's. A product that
        /// becomes disabled shows its warnings summary, a warning or error icon and the grayed
        /// image. When the two states already match, nothing on the item changes.
        /// </summary>
        private void UpdateListViewItem(Product prod)
        {
            var lvItem = productsListView.TryGetItemByKey<ExpandableListViewItem>(prod.ProductInstallGuid);

            if (lvItem != null && lvItem.ItemEnabled != prod.Enabled)
            {
                lvItem.ShowWarning = !prod.Enabled;
                lvItem.WarningText = prod.WarningsSummary;
                // Severities ordered below Incompatible show the error icon. All others show the
                // warning icon.
                lvItem.WarningIconType = prod.WarningsSeverity < ProductWarningKey.WarningReason.Incompatible ? WarningIconType.Error : WarningIconType.Warning;
                lvItem.ItemImage = GetProductIconImage(prod);
                lvItem.ItemEnabled = prod.Enabled;
                lvItem.CheckBoxVisibleAlways = true;
                lvItem.UpdateInfoWarnings();
            }
        }

        /// <summary>
        /// Removes the product from the selection together with its components, parent products and
        /// dependencies. If it was not selected, nothing changes. IgnoreEvents stops the resulting
        /// check updates from calling back into this method.
        /// </summary>
        private void ItemRemove(Product removed)
        {
            Cursor = Cursors.WaitCursor;
            productsListView.IgnoreEvents = true;

            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(removed.ProductInstallGuid))
            {
                using (PerformanceLogger.Start("Remove item"))
                {
                    SimWizardContext.Current.InstallManager.ComponentsToInstall.Remove(removed.ProductInstallGuid,
                        ProductsTree.RemoveFlags.Components | ProductsTree.RemoveFlags.ParentProducts |
                        ProductsTree.RemoveFlags.Dependencies);
                }
                UpdateSelectedProducts();
            }

            productsListView.IgnoreEvents = false;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// The predicate chooses which related entries come along with the product. Anything
        /// already installed or superseded is skipped unless it is a dependency marked
        /// InstallAfterDependent. For example, an installed dependency is left out, but one that
        /// installs after its dependent is added.
        /// </summary>
        private void ItemAdd(Product added)
        {
            Cursor = Cursors.WaitCursor;
            productsListView.IgnoreEvents = true;

            if (!SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(added.ProductInstallGuid))
            {
                using (PerformanceLogger.Start("Add item"))
                {
                    SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(added,
                        p =>
                            !SimApplicationContext.Current.ProductListingManager.InstalledProducts.ContainsOrSuperseded(
                                p.Product.ProductInstallGuid) ||
                            (p.Dependency != null && p.Dependency.InstallAfterDependent));
                }
                UpdateSelectedProducts();
            }

            productsListView.IgnoreEvents = false;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Works out every product's warnings from scratch against the current selection and the
        /// installed products, then copies the results to the list items. In the chain, the first
        /// branch that matches sets that product's warning.
        /// </summary>
        private void UpdateSelectedProducts()
        {
            productsListView.PanelSuspendLayout();

            productsListView.IgnoreEvents = true;

            // Warnings are cleared only for available products, and only when they carry no FIPS
            // old-products warning, so the FIPS marks from PopulateViewImpl survive.
            foreach (var prod in _productfilter.Unfiltered.Where(prod => prod.Value.Available))
            {
                if (!prod.Value.Warnings.Any(w => w.Key.WarningType.Equals(UIStrings.FIPSWarningMessageForOldProducts)))
                {
                    prod.Value.Warnings.Clear();
                }
            }

            using (PerformanceLogger.Start("Set warnings"))
            {
                foreach (var prod in _productfilter.Unfiltered.Values)
                {
                    Product otherProduct;

                    // Incompatible with a selected product or, failing that, with an installed
                    // one; the selected product takes precedence through the null-coalescing
                    // operator.
                    if ((otherProduct = SimWizardContext.Current.InstallManager.ComponentsToInstall.IsIncompatible(prod) ?? SimApplicationContext.Current.ProductListingManager.InstalledProducts.IsIncompatible(prod)) != null)
                    {
                        ProductFilter.SetIncompatibleWarning(otherProduct, true, prod);
                    }
                    else if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(prod.ProductInstallGuid))
                    {
                        // A product that is already selected is marked as included by the root of
                        // its selection tree. For example, a component picked through a suite
                        // names that suite. With no root, no warning is set.
                        var theRoot = SimWizardContext.Current.InstallManager.ComponentsToInstall.GetRoot(prod.ProductInstallGuid);
                        if (theRoot != null)
                        {
                            ProductFilter.SetIncludedWarning(theRoot, true, prod);
                        }
                    }
                    else if ((otherProduct = SimWizardContext.Current.InstallManager.ComponentsToInstall.GetSupersede(prod)) != prod)
                    {
                        // A result other than prod itself means a selected product supersedes it,
                        // so prod is marked as included by that product.
                        ProductFilter.SetIncludedWarning(otherProduct, true, prod);
                    }
                    else if ((otherProduct =
                        prod.Supersedes.Select(s => s.Product).Where(p => prod.Updates.All(u => p.Updates.All(u2 => u2.ProductInstallGuid != u.ProductInstallGuid)))
                            .Union(prod.Updates.SelectMany(u => u.Product.Supersedes.Select(s => s.Product)))
                            .FirstOrDefault(s => SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(s.ProductInstallGuid))) != null)
                    {
                        // Candidates are products that prod supersedes and that share none of its
                        // update targets, plus products that supersede prod's update targets. The
                        // first candidate that is selected makes prod incompatible.
                        ProductFilter.SetIncompatibleWarning(otherProduct, true, prod);
                    }
                    else if ((otherProduct = prod.Dependencies.Select(dep => SimWizardContext.Current.InstallManager.ComponentsToInstall.FirstOrDefault(ci => dep.Product.ContainsInSupersedes(ci.ProductInstallGuid) || dep.Product.ContainsIncompatible(ci.ProductInstallGuid) || (dep.Product.IsUpdate && dep.Product.Updates.Any(u => u.Product.ContainsInSupersedes(ci.ProductInstallGuid))))).FirstOrDefault(superseded => superseded != null)) != null)
                    {
                        // Looks for a selected product that supersedes, or is incompatible with,
                        // one of prod's dependencies, or that is superseded by the update target
                        // of an update dependency.
                        ProductFilter.SetIncompatibleWarning(otherProduct, true, prod);
                    }
                    else if (prod.Dependencies.Count > 0 && !prod.Dependencies.Any(d => SimApplicationContext.Current.ProductListingManager.InstalledProducts.Contains(d.ProductInstallGuid)              || SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(d.ProductInstallGuid)               || (prod.DependenciesGroups.TryGetValue(d.GroupId, out var groupedDependencies) && groupedDependencies.Any(d2 => SimApplicationContext.Current.ProductListingManager.InstalledProducts.Contains(d2.ProductInstallGuid) ||SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(d2.ProductInstallGuid)))))
                    {
                        // Reached when no dependency is installed or selected, either directly or
                        // through an alternative in the same group. A warning is set only if some
                        // product that supersedes prod has a dependency that is installed or
                        // selected.
                        if (prod.SupersededBy.Any(s => s.Dependencies.Any(d => SimApplicationContext.Current.ProductListingManager.InstalledProducts.Contains(d.ProductInstallGuid) || SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(d.ProductInstallGuid))))
                        {
                            Product superseded = null;

                            // Stops at the first dependency that a selected product supersedes, or
                            // else an installed one. If none is superseded, the variable holds the
                            // last dependency itself, which is still not null, so the warning
                            // names that dependency.
                            foreach (var dependency in prod.Dependencies.Select(d => d.Product).Where(d => !(SimApplicationContext.Current.ProductListingManager.InstalledProducts.Contains(d.ProductInstallGuid)) || !SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(d.ProductInstallGuid)))
                            {
                                superseded = SimWizardContext.Current.InstallManager.ComponentsToInstall.GetSupersede(dependency);

                                if (superseded == dependency)
                                {
                                    superseded = SimApplicationContext.Current.ProductListingManager.InstalledProducts.GetSupersede(dependency);
                                }
                                if (superseded != dependency)
                                {
                                    break;
                                }
                            }
                            if (superseded != null)
                            {
                                ProductFilter.SetIncompatibleWarning(superseded, true, prod);
                            }
                        }
                    }

                    else if (prod.Dependencies.Count > 0 && prod.Dependencies.Any(d => SimApplicationContext.Current.ProductListingManager.InstalledProducts.Contains(d.ProductInstallGuid) || SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(d.ProductInstallGuid)) && prod.SupersededBy.Any(s => (otherProduct = (SimApplicationContext.Current.ProductListingManager.InstalledProducts.IsIncompatible(s) ?? SimWizardContext.Current.InstallManager.ComponentsToInstall.IsIncompatible(s))) != null))
                    {
                        // otherProduct is assigned inside the Any lambda, so it holds the product
                        // found to be incompatible with the first matching superseding product.
                        ProductFilter.SetIncompatibleWarning(otherProduct, true, prod);
                    }
                }
            }

            // IgnoreEvents is still set here, so setting the check states from the selection does
            // not run the check handler.
            using (PerformanceLogger.Start("Update items"))
            {
                foreach (var expandableListViewItem in productsListView.Items.OfType<ExpandableListViewItem>())
                {
                    var product = _productfilter.Unfiltered[expandableListViewItem.ItemKey];

                    UpdateListViewItem(product);

                    expandableListViewItem.CheckBoxVisibleAlways = true;
                    expandableListViewItem.CheckBoxSelectChecked =
                        SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(expandableListViewItem.ItemKey);
                }
            }

            // Layout is forced now, so the changed warnings and checks appear at once.
            productsListView.PanelResumeLayout(true);

            productsListView.IgnoreEvents = false;

            // Confirm stays disabled until at least one component is selected.
            winButtonConfirmInstall.Enabled = SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0;
        }

        /// <summary>
        /// Checks run in this order: the upgrade check, SQL edition, SQL support for upgrade, then
        /// compatibility level. Only when all pass does the wizard move to the next step, and each
        /// failure shows its own message.
        /// </summary>
        private void winButtonConfirmInstall_Click(object sender, EventArgs e)
        {
            int displayPopup = 0;

            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0)
            {
                try
                {
                    // A missing key yields null, which becomes 0; a value that cannot be cast to
                    // int throws, is caught, and also leaves 0. Any other value skips the upgrade
                    // check.
                    displayPopup = ((int?)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Brareza\Aim\UpgradePopupRequired", "Display", 0)).GetValueOrDefault();
                }
                catch (Exception)
                {
                }
                if (displayPopup == 0)
                {
                    // Selected products that are platforms with an update available, or that
                    // depend on such a platform. If any are found, their names are logged one per
                    // line and the install is stopped until the platform is upgraded.
                    var productsToUpgrade = SimWizardContext.Current.InstallManager.ComponentsToInstall.Where(curProduct => curProduct.Dependencies.Any(d => d.Product.IsPlatform && SimApplicationContext.Current.ProductListingManager.PlatformUpdateAvailable.Contains(d.Product)) || (curProduct.IsPlatform && SimApplicationContext.Current.ProductListingManager.PlatformUpdateAvailable.Contains(curProduct)));
                    if (productsToUpgrade.Any())
                    {
                        LogActivity.ReportWarning("Following Products should be upgraded:" + productsToUpgrade.Select(p => p.Name).Aggregate((a, b) => a + Environment.NewLine + b));
                        SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.UpgradeFromUpgradePagePopup, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning));
                        return;
                    }
                }
                if (!Utils.IsSQLVersionValid())
                {
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.SQLEditionInvalidError, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                }
                else
                {
                    if (Utils.CheckSuportedSQLForUpgrade())
                    {
                        if (Utils.CheckSQLCompatibilityLevel())
                        {
                            NavigateWizard(WizardStepEventArgs.Next);
                        }
                        else
                        {
                            SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.UnSupportedSQLCompatibilityLevel, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error), DialogResult.OK);
                        }
                    }
                    else
                    {
                        SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.UnSupportedSQL2005For76SMP, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error), DialogResult.OK);
                    }
                }
            }
            else
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.Product_Selection_Required, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning));
            }
        }

        /// <summary>
        /// True when a product in the list supersedes a selected product that is not a platform, a
        /// migration wizard or one of the two excluded types. An empty list gives false.
        /// </summary>
        private bool IsSupersedeContainUpgradeProducts(List<Product> allUpgradeProducts)
        {
            foreach (Product product in allUpgradeProducts)
            {
                foreach (Supersede productGuid in product.Supersedes)
                {
                    Product superseded = SimApplicationContext.Current.ProductListingManager.GetProduct(productGuid.ProductInstallGuid);
                    if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(superseded.ProductInstallGuid) && !superseded.IsPlatform && !superseded.IsMigrationWizard && superseded.ProductType != ProductType.NS278SolutionFrameworkModule && superseded.ProductType != ProductType.NS28Pack)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clearing DialogResult keeps the parent form open, so the wizard's cancel navigation
        /// handles the close instead of the button.
        /// </summary>
        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            if (winButtonCancel.DialogResult == DialogResult.Cancel)
            {
                winButtonCancel.DialogResult = DialogResult.None;
                ParentForm.DialogResult = DialogResult.None;
            }

            NavigateWizard(WizardStepEventArgs.Cancel);
        }

        /// <summary>
        /// Applies the checkbox to the filter, then rebuilds. More versions may create new items on
        /// this pass.
        /// </summary>
        private void winCheckBoxShowOlderVersions_CheckedChanged(object sender, EventArgs e)
        {
            _productfilter.ShowAllVersions = winCheckBoxShowOlderVersions.Checked;
            PopulateView();
        }

        /// <summary>
        /// Disposes the designer container before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer layout. The constructor replaces the button texts, the sort order and the
        /// selected-item color set here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallNewProductsView));
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.winTextBoxSearch = new Xceed.Editors.WinTextBox();
            this.labelAvailableProducts = new System.Windows.Forms.Label();
            this.dropDownFilterType = new Alvovio.Installation.UI.Controls.DropDown();
            this.winButtonConfirmInstall = new Xceed.Editors.WinButton();
            this.winButtonCancel = new Xceed.Editors.WinButton();
            this.productsListView = new Alvovio.Installation.UI.Controls.ListView();
            this.dropDownFilter = new Alvovio.Installation.UI.Controls.DropDown();
            this.winCheckBoxShowOlderVersions = new Xceed.Editors.WinCheckBox();
            this.tableLayoutPanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxSearch)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.winTextBoxSearch, 6, 0);
            this.tableLayoutPanelMain.Controls.Add(this.labelAvailableProducts, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.dropDownFilterType, 4, 0);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonConfirmInstall, 4, 3);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 7, 3);
            this.tableLayoutPanelMain.Controls.Add(this.productsListView, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.dropDownFilter, 2, 0);
            this.tableLayoutPanelMain.Controls.Add(this.winCheckBoxShowOlderVersions, 0, 2);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            // 
            // winTextBoxSearch
            // 
            resources.ApplyResources(this.winTextBoxSearch, "winTextBoxSearch");
            this.winTextBoxSearch.BorderStyle = Xceed.Editors.EnhancedBorderStyle.Solid;
            this.tableLayoutPanelMain.SetColumnSpan(this.winTextBoxSearch, 2);
            this.winTextBoxSearch.DropDownButton = null;
            this.winTextBoxSearch.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.winTextBoxSearch.Name = "winTextBoxSearch";
            this.winTextBoxSearch.TextBoxArea.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.winTextBoxSearch.TextBoxArea.Name = "";
            this.winTextBoxSearch.TextBoxArea.TabIndex = ((int)(resources.GetObject("winTextBoxSearch.TextBoxArea.TabIndex")));
            // 
            // labelAvailableProducts
            // 
            resources.ApplyResources(this.labelAvailableProducts, "labelAvailableProducts");
            this.tableLayoutPanelMain.SetColumnSpan(this.labelAvailableProducts, 2);
            this.labelAvailableProducts.Name = "labelAvailableProducts";
            // 
            // dropDownFilterType
            // 
            resources.ApplyResources(this.dropDownFilterType, "dropDownFilterType");
            this.dropDownFilterType.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.dropDownFilterType.ButtonFontFamily = "Microsoft Sans Serif";
            this.dropDownFilterType.ButtonText = "Filter:";
            this.dropDownFilterType.ButtonTextFontSize = 8.25F;
            this.dropDownFilterType.Name = "dropDownFilterType";
            this.dropDownFilterType.SelectedItem = null;
            this.dropDownFilterType.Type = null;
            // 
            // winButtonConfirmInstall
            // 
            resources.ApplyResources(this.winButtonConfirmInstall, "winButtonConfirmInstall");
            this.winButtonConfirmInstall.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.tableLayoutPanelMain.SetColumnSpan(this.winButtonConfirmInstall, 3);
            this.winButtonConfirmInstall.Name = "winButtonConfirmInstall";
            this.winButtonConfirmInstall.Click += new System.EventHandler(this.winButtonConfirmInstall_Click);
            // 
            // winButtonCancel
            // 
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            // 
            // productsListView
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.productsListView, 9);
            this.productsListView.CurrentSortBy = "Name";
            this.productsListView.CurrentSortOrder = System.Windows.Forms.SortOrder.Descending;
            resources.ApplyResources(this.productsListView, "productsListView");
            this.productsListView.IgnoreEvents = false;
            this.productsListView.Name = "productsListView";
            this.productsListView.SelectedItemColor = System.Drawing.Color.FromArgb(209, 221, 235);
            // 
            // dropDownFilter
            // 
            resources.ApplyResources(this.dropDownFilter, "dropDownFilter");
            this.dropDownFilter.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.dropDownFilter.ButtonFontFamily = "Microsoft Sans Serif";
            this.dropDownFilter.ButtonText = "Filter by:";
            this.dropDownFilter.ButtonTextFontSize = 8.25F;
            this.dropDownFilter.Name = "dropDownFilter";
            this.dropDownFilter.SelectedItem = null;
            this.dropDownFilter.Type = null;
            // 
            // winCheckBoxShowOlderVersions
            // 
            this.winCheckBoxShowOlderVersions.Checked = false;
            this.winCheckBoxShowOlderVersions.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.tableLayoutPanelMain.SetColumnSpan(this.winCheckBoxShowOlderVersions, 4);
            resources.ApplyResources(this.winCheckBoxShowOlderVersions, "winCheckBoxShowOlderVersions");
            this.winCheckBoxShowOlderVersions.Name = "winCheckBoxShowOlderVersions";
            this.winCheckBoxShowOlderVersions.CheckedChanged += new System.EventHandler(this.winCheckBoxShowOlderVersions_CheckedChanged);
            // 
            // InstallNewProductsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "InstallNewProductsView";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxSearch)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Holds the three column values for each list item. The sort comparers are built with the
        /// same names as these fields: Name, ProductType and Version.
        /// </summary>
        private class ProductsViewListItem
        {
            public string Name;
            public string Version;
            public string ProductType;

            public ProductsViewListItem(string name, string version, string producttype)
            {
                Name = name;
                Version = version;
                ProductType = producttype;
            }
        }
    }
}
