/*
 * Lets the user choose products for an install package and pick the folder it is written to. The
 * constructor sets up the list columns, the filter drop-downs and the search box, then builds a
 * ProductFilter from the product listing; the controls stay disabled until InitializeView enables
 * them, preselects the newest SIM-type product and fills the list. Filter, search and check-box
 * changes update _productfilter and call PopulateView. Checking or unchecking an item adds or
 * removes the product in the wizard context's shared ComponentsToInstall, and
 * UpdateSelectedProducts then recomputes warnings and check states for every item. Next checks the
 * path, requires a package matching SIMUpgradeCode, drops products already covered by an imported
 * history, and moves the wizard on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using Xceed.Editors;
using Alvovio.Installation;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Properties;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Xml;
using Alvovio.Installation.WPF;
using Alvovio.Installation.Model;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.UI.Controls;


namespace Alvovio.Installation.UI
{
    public partial class CreateInstallPackageView : BaseView
    {
        /// <summary>
        /// Source of what the list shows: AfterAllFilters decides which items are visible, and
        /// Unfiltered is the GUID lookup used by the check handler and UpdateSelectedProducts. A
        /// successful history import replaces this object with a new filter.
        /// </summary>
        private ProductFilter _productfilter = null;
        /// <summary>
        /// Products read from an imported history file; it stays empty until an import succeeds.
        /// Its count switches PageTitle, and on Next any selected non-SIM product that it contains
        /// or supersedes is removed from the selection.
        /// </summary>
        private ProductsCollection _installedProducts = new ProductsCollection(ProductsTree.ReturnMode.Normal);

        /// <summary>
        /// Uses the updates title once an import has put at least one product into
        /// _installedProducts, and the plain products title otherwise.
        /// </summary>
        public override string PageTitle
        {
            get
            {
                if (this._installedProducts.Count > 0)
                {
                    return UIStrings.Product_Updates;
                }
                else
                {
                    return UIStrings.Products; 
                }
            }
        }

		public override string HelpText
        {
            get
            {
                return UIStrings.Choose_Products_For_Disconnected_Install;
            }
        }

        #region constructors, initialization and destruction

        /// <summary>
        /// InitializeComponent must run first, because every later line sets properties on controls
        /// it creates.
        /// </summary>
        public CreateInstallPackageView()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Replaces the designer's fixed selection color with the current skin's color.
            productsListView.SelectedItemColor = SimSkin.Current.SelectedProductColor;

            // initialize selection tree controls
            dropDownFilterType.ButtonText = UIStrings.Filter;
            dropDownFilter.ButtonText = UIStrings.FilterBy;

            // initialize output path
            winTextBoxOutputLocation.TextBoxArea.Text = SimWizardContext.Current.PackageBuildManager.PackagePath;

            // Product listview
            productsListView.ListColumns.Add(new ListColumn(UIStrings.Name, UIStrings.TooltipProduct, 
                new ListColumnStyle(SizeType.Percent, 100), new ItemComparer("Name")));
            productsListView.ListColumns.Add(new ListColumn(UIStrings.Type, UIStrings.TooltipType, 
                new ListColumnStyle(SizeType.Absolute, 140), new ItemComparer("ProductType")));
            // The Version column sorts with a comparer given the StringVersion compare type, not
            // the comparer's default mode.
            productsListView.ListColumns.Add(new ListColumn(UIStrings.Version, UIStrings.TooltipVersion,
                new ListColumnStyle(SizeType.Absolute, 100), new ItemComparer("Version", SpecialItemCompareType.StringVersion)));
            // CurrentSortBy takes the column header text, so this must be the same UIStrings.Name
            // used for the first column.
            productsListView.CurrentSortBy = UIStrings.Name;
            productsListView.CurrentSortOrder = SortOrder.Ascending;

            // Textbox search control
            winTextBoxSearch.TextBoxArea.Text = UIStrings.Search;
            // The placeholder text doubles as a marker: Enter clears it, Leave puts it back, and
            // TextChanged ignores text while the font is italic.
            winTextBoxSearch.Enter += new EventHandler(winTextBoxSearch_Enter);
            winTextBoxSearch.Leave += new EventHandler(winTextBoxSearch_Leave);
            // TextChanged is attached after the placeholder has been written, so that first
            // assignment never reaches the filter.
            winTextBoxSearch.TextBoxArea.TextChanged += new EventHandler(winTextBoxSearch_TextChanged);

            // Combo box controls
            dropDownFilter.Items.Add(FilterCategory.Default.Name);

            // The default category always comes first, followed by one entry per category in the
            // listing's Filters, in the order their dictionary yields them.
            foreach (FilterCategory cat in SimApplicationContext.Current.ProductListingManager.ProductListing.Filters.FilterCategories.Values)
                dropDownFilter.Items.Add(cat.Name);

            // The type drop-down starts with only the default filter;
            // dropDownFilter_SelectedItemChanged refills it when the category changes.
            dropDownFilterType.Items.Add(Alvovio.Installation.Xml.Filter.Default.Name);
            // The initial selections are set before the handlers are attached. If setting
            // SelectedItem raises SelectedItemChanged, those handlers would read _productfilter,
            // which is still null until it is created further down.
            dropDownFilter.SelectedItem = dropDownFilter.Items[0];
            dropDownFilterType.SelectedItem = dropDownFilterType.Items[0];
            dropDownFilter.SelectedItemChanged += new EventHandler(dropDownFilter_SelectedItemChanged);
            dropDownFilterType.SelectedItemChanged += new EventHandler(dropDownFilterType_SelectedItemChanged);

            // This first filter is built without any installed products; the history import builds
            // a new one that passes _installedProducts.
            _productfilter = ProductFilter.CreateFilterForPackageBuildSelection(SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values);

            // Only the list, the drop-downs, the search box and the older-versions check box are
            // switched off here. Next, Cancel, Browse and Import stay usable.
            EnableControls(false);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
        }

        private void EnableControls(bool enable)
        {
            productsListView.Enabled = enable;
            dropDownFilter.Enabled = enable;
            dropDownFilterType.Enabled = enable;
            winTextBoxSearch.Enabled = enable;
            winCheckBoxShowOlderVersions.Enabled = enable;
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Product.EnableVerboseWarnings is static, so flipping it affects every Product. The view
        /// is rebuilt so the warnings are recomputed and redrawn.
        /// </summary>
        public void ToggleVerbose()
        {
            Product.EnableVerboseWarnings = !Product.EnableVerboseWarnings;
            PopulateView();
        }


        #endregion

        public override void InitializeView()
        {
            // The hosting form is not always set; when it is, Enter and Escape trigger Next and
            // Cancel.
            if (ParentForm != null)
            {
                this.ParentForm.AcceptButton = winButtonNext;
                this.ParentForm.CancelButton = winButtonCancel;
            }

            // The order matters: the preselection happens before PopulateView, so
            // UpdateSelectedProducts at the end of population already sees that product and checks
            // its box.
            EnableControls(true);
            selectLatestSIM();
            PopulateView();

            base.InitializeView();
        }

        /// <summary>
        /// Clears the whole shared selection rather than only this page's items, re-adds the newest
        /// SIM product, rebuilds the list and repaints the wizard form. The import calls this after
        /// it has swapped _productfilter.
        /// </summary>
        private void ResetSelectedItems()
        {
            SimWizardContext.Current.InstallManager.ComponentsToInstall.Clear();
            selectLatestSIM();
            PopulateView();
            SimWizardContext.Current.WizardManager.WizardForm.Refresh();
        }

        public override void CleanupView()
        {
        }

        #region filter and search event handling

        private void dropDownFilter_SelectedItemChanged(object sender, EventArgs e)
        {
            // The type list is rebuilt from scratch for the newly chosen category, always with the
            // default filter first.
            dropDownFilterType.Items.Clear();
            dropDownFilterType.Items.Add(Alvovio.Installation.Xml.Filter.Default.Name);
            foreach (Filter filter in SimApplicationContext.Current.ProductListingManager.ProductListing.Filters.GetFiltersByName(dropDownFilter.SelectedItemText)) 
            {
                dropDownFilterType.Items.Add(filter.Name);
            }
            // Selecting the first entry makes dropDownFilterType_SelectedItemChanged apply the
            // default filter and repopulate, if the control raises the event on this assignment.
            dropDownFilterType.SelectedItem = dropDownFilterType.Items[0];
        }

        void winTextBoxSearch_Enter(object sender, EventArgs e)
        {
            // Only text exactly equal to the placeholder is cleared, so a real search for that
            // same word is treated as the placeholder.
            if (winTextBoxSearch.TextBoxArea.Text == UIStrings.Search)
            {
                // The text is emptied before the font becomes regular. When the placeholder was
                // showing in italics, the TextChanged raised here is ignored and the search filter
                // is not touched.
                winTextBoxSearch.TextBoxArea.Text = string.Empty;
                winTextBoxSearch.TextBoxArea.Font = new Font(winTextBoxSearch.TextBoxArea.Font, FontStyle.Regular);
                winTextBoxSearch.ForeColor = SystemColors.WindowText;
            }
        }

        void winTextBoxSearch_Leave(object sender, EventArgs e)
        {
            // Restores the placeholder only when the box was left empty; any other text stays as
            // the active search.
            if (winTextBoxSearch.TextBoxArea.Text == string.Empty)
            {
                // The font turns italic before the placeholder is written, so the TextChanged
                // raised by that write is ignored and the placeholder never becomes the
                // SearchString.
                winTextBoxSearch.TextBoxArea.Font = new Font(winTextBoxSearch.TextBoxArea.Font, FontStyle.Italic);
                winTextBoxSearch.ForeColor = SystemColors.ControlDark;
                winTextBoxSearch.TextBoxArea.Text = UIStrings.Search;
            }
        }

        void dropDownFilterType_SelectedItemChanged(object sender, EventArgs e)
        {
            // The filter is looked up by both names, the category from dropDownFilter and the type
            // from this drop-down.
            _productfilter.Filter = SimApplicationContext.Current.ProductListingManager.ProductListing.Filters.GetFilterByName(dropDownFilter.SelectedItemText, dropDownFilterType.SelectedItemText);
            PopulateView();
            productsListView.SelectFirstItem();
        }

        void winTextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            // An italic font means the placeholder is showing. Only regular-font text is copied
            // into SearchString, and an empty string clears the search.
            if (this.winTextBoxSearch.TextBoxArea.Font.Style != FontStyle.Italic)
            {
                _productfilter.SearchString = this.winTextBoxSearch.TextBoxArea.Text;
                PopulateView();
                productsListView.SelectFirstItem();
            }
        }
        #endregion
        
        #region view population

 		/// <summary>
 		/// The list is only ever extended: items are created once per product GUID and are never
 		/// removed. Later filter changes only hide or show them, and UpdateSelectedProducts runs
 		/// last so warnings and check states cover the newly added items too.
 		/// </summary>
 		private async Task PopulateViewImpl()
		{
			using (IProgress overallProgress = Progress.GetProgress(1))
			using (PerformanceLogger.Start("Populate view"))
			{
				// Counts the stages of the overall progress; each stage below advances it by one
				// step.
				overallProgress.SetStepsCount(6);

				List<IListViewItem> installNewProductsListViewItems = new List<IListViewItem>();

				using (IProgress progress = Progress.GetProgress(1))
				{
					// The inner progress is sized to the number of products that pass all filters.
					progress.SetStepsCount(_productfilter.AfterAllFilters.Values.Count);

					using (PerformanceLogger.Start("Create items"))
					{
						// Task.Run moves the parallel item creation off the calling thread, with
						// parallelism capped at the processor count. Products whose GUID already
						// has an item are skipped, so repeated populations reuse existing items.
						await Task.Run(() =>
							Parallel.ForEach(_productfilter.AfterAllFilters.Values, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, product =>
                                                          {
                                                    		if (!productsListView.ContainsItem(product.ProductInstallGuid))
                                                    		{
                                                              var item = new ExpandableListViewItem();
                                                    		  // The widths 340, 140 and 100 line up with the Name,
                                                    		  // Type and Version columns; the last two equal the
                                                    		  // fixed widths set in the constructor.
                                                    		  item.ItemColumn1Width = 340;
                                                    		  item.ItemColumn2Width = 140;
                                                    		  item.ItemColumn3Width = 100;
                                                    		  item.ItemImage = GetProductIconImage(product);
                                                    		  item.ShowCheckBox = true;
                                                    		  item.HideButtons = true;
                                                    		  // An item is built only once per GUID, so this
                                                    		  // handler is attached only once per item.
                                                    		  item.CheckChanged += expandableListViewItem_CheckChanged;
                                                    		  string productTypeString = Utils.GetProductTypeString(product);
                                                              PackageViewListItem prodItem = new PackageViewListItem(product.Name, product.Version, productTypeString);
                                                    		  item.Item = prodItem;
                                                    		  // ItemKey is the product GUID. It links the item
                                                    		  // back to _productfilter.Unfiltered for the check
                                                    		  // handler, the visibility pass and
                                                    		  // UpdateSelectedProducts.
                                                    		  item.ItemKey = product.ProductInstallGuid;
                                                    		  item.ItemColumn1Text = prodItem.Name;
                                                    		  item.ItemColumn2Text = prodItem.ProductType;
                                                    		  item.ItemColumn3Text = prodItem.Version;
                                                    		  item.ItemDescriptionText = product.Description;
                                                    		  // List<T> is not safe for concurrent Add, so the
                                                    		  // parallel workers serialize their appends on the
                                                    		  // list itself.
                                                    		  lock (installNewProductsListViewItems)
                                                    		  {
                                                    			installNewProductsListViewItems.Add(item);
                                                    		  }
                                                    		}
                                                          })); 
					}
				}
				await overallProgress.IncrementAsync();

				productsListView.PanelSuspendLayout();

				using (var log = PerformanceLogger.Start("Add items to panel"))
				{
					// ContainsItem is checked again at add time, so an item whose key entered the
					// list after the parallel check is not added twice.
					productsListView.ItemsAddRange(installNewProductsListViewItems.Where(i => !productsListView.ContainsItem(i.ItemKey)).ToList());
				}
				await overallProgress.IncrementAsync();

				using (var log = PerformanceLogger.Start("Visible items"))
				{
					// Visibility is reset for every item, old or new. For example, a search that
					// matches two of fifty products leaves all fifty items in the list with
					// forty-eight of them hidden.
					foreach (IListViewItem item in productsListView.Items)
					{
						item.Visible = _productfilter.AfterAllFilters.ContainsKey(item.ItemKey);
					}
				}

				// Ends the layout suspension started before the items were added.
				productsListView.PanelResumeLayout(false);
				await overallProgress.IncrementAsync();

				using (var log = PerformanceLogger.Start("Refresh items"))
				{
					productsListView.Refresh();
				}
				await overallProgress.IncrementAsync();

				UpdateSelectedProducts();
				await overallProgress.IncrementAsync();
			}
		}

		/// <summary>
		/// Callers do not wait for this method. Because it is async void, it returns to them at the
		/// first await that does not complete at once, and the busy dialog is disposed only when
		/// PopulateViewImpl finishes.
		/// </summary>
		private async void PopulateView()
		{
            using (var busyDialog = BusyDialog.Get(UIStrings.Refresh_View))
            {
                await PopulateViewImpl();
            }
		}
        #endregion

        #region product image
        
		/// <summary>
		/// There are four cases. With an icon image, the product's own image is used, or its
		/// disabled image when the product is disabled. Without one, the built-in BrarezaProduct24
		/// resource is used, turned to grayscale for disabled products.
		/// </summary>
		private System.Drawing.Image GetProductIconImage(Product product)
        {			
            if ((null != product.Icon) && (null != product.Icon.Image))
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
            else if (!product.Enabled)
            {
				return ProductIcon.GetGrayScaleImage(Properties.Resources.BrarezaProduct24);
            }
            else
            {
                return Properties.Resources.BrarezaProduct24;
            }
        }
        #endregion

        #region product add/remove

        /// <summary>
        /// Picks the SIM-type product with the highest Version across the whole listing, ignoring
        /// filters. System.Version compares numerically: for example, "2.10" beats "2.1" because
        /// minor 10 is greater than 1, though plain string order would put it first. A version
        /// string that System.Version cannot parse throws here.
        /// </summary>
        private void selectLatestSIM()
        {
            Product simProd = null;
            foreach (Product prod in _productfilter.Unfiltered.Values)
            {
                if (prod.ProductType == Alvovio.Installation.Xml.ProductType.SIM)
				{
                        if (simProd == null)
                        {
                            simProd = prod;
                        }
                        else if (new System.Version(prod.Version) > new System.Version(simProd.Version))
                        {
                            simProd = prod;
                        }
				}
            }

            if (simProd != null)
            {
                // Adds the product only when its GUID is not already selected, so repeated calls
                // do not duplicate it.
                if (!SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(simProd.ProductInstallGuid))
                {
                    SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(simProd);                
                }
            }
        }

        private void expandableListViewItem_CheckChanged(object sender, EventArgs e)
        {
            // IgnoreEvents is raised while ItemAdd, ItemRemove and UpdateSelectedProducts set
            // check boxes from code, so those changes do not loop back into this handler.
            if (!productsListView.IgnoreEvents)
            {
                ExpandableListViewItem item = (ExpandableListViewItem)sender;
                // Checks on disabled items are ignored; a checked box adds the product and an
                // unchecked one removes it, both looked up by the item's GUID.
                if (item.ItemEnabled)
                {
                    if (item.CheckBoxSelectChecked)
                    {
                        Product added = _productfilter.Unfiltered[item.ItemKey];
                        ItemAdd(added);
                    }
                    else
                    {
                        Product removed = _productfilter.Unfiltered[item.ItemKey];
                        ItemRemove(removed);
                    }
                }
            }
        }

        private void UpdateListViewItem(Product prod)
        {
            ExpandableListViewItem item = productsListView.TryGetItemByKey<ExpandableListViewItem>(prod.ProductInstallGuid);
            if (item != null)
            {
                // Acts only when the item's enabled state differs from the product's; if they
                // already match, the item's warning fields are left as they are.
                if (item.ItemEnabled != prod.Enabled)
                {
                    item.ShowWarning = !prod.Enabled;
                    item.WarningText = prod.WarningsSummary;
                    // Severity Incompatible or higher shows the warning icon, and anything lower
                    // shows the info icon.
                    item.WarningIconType = (prod.WarningsSeverity >= ProductWarningKey.WarningReason.Incompatible) ? WarningIconType.Warning : WarningIconType.Info;
                    item.ItemImage = GetProductIconImage(prod);
                    item.ItemEnabled = prod.Enabled;
                    item.CheckBoxVisibleAlways = true;
                    item.UpdateInfoWarnings();
                }
            }
        }

        private void ItemRemove(Product removed)
        {
            // The wait cursor and IgnoreEvents stay in place for the whole removal and the refresh
            // that follows.
            Cursor = Cursors.WaitCursor;
            productsListView.IgnoreEvents = true;

            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(removed.ProductInstallGuid))
            {
                using (PerformanceLogger.Start("Remove item"))
                {
                	// Removes the product from the shared selection together with its components,
                	// parent products and dependencies.
                	SimWizardContext.Current.InstallManager.ComponentsToInstall.Remove(removed.ProductInstallGuid,
					  ProductsTree.RemoveFlags.Components |
                      ProductsTree.RemoveFlags.ParentProducts |
                      ProductsTree.RemoveFlags.Dependencies);
                }

                // Runs only when something was actually removed, so unchecking an unselected
                // product changes nothing.
                UpdateSelectedProducts();
            }

            productsListView.IgnoreEvents = false;
            Cursor = Cursors.Default;
        }

        private void ItemAdd(Product added)
        {
            Cursor = Cursors.WaitCursor;
            productsListView.IgnoreEvents = true;

            // Adding an already selected GUID does nothing, and the refresh is skipped too.
            if (!SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(added.ProductInstallGuid))
            {
                using (PerformanceLogger.Start("Add item"))
                {
                    SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(added); 
                }

                UpdateSelectedProducts();
            }

            productsListView.IgnoreEvents = false;
            Cursor = Cursors.Default;
        }

        private void UpdateSelectedProducts()
        {
            // Check boxes are rewritten below with IgnoreEvents raised, so those writes do not
            // call ItemAdd or ItemRemove.
            productsListView.PanelSuspendLayout();
            productsListView.IgnoreEvents = true;

            // clear all warnings
            foreach (KeyValuePair<Guid, Product> prod in _productfilter.Unfiltered.Where(prod => prod.Value.Available))
            {
                prod.Value.Warnings.Clear();
            }

            using (PerformanceLogger.Start("Set warnings"))
            using (IEnumerator<Product> pp = _productfilter.Unfiltered.Values.GetEnumerator())
            {
                // Each product gets at most one warning: the branches are tried in order and the
                // first that matches wins.
                while (pp.MoveNext())      // check for superseded and incompatible products
                {
                    Product prod = pp.Current;
                    Product incompatiblePair;
                    if ((incompatiblePair = SimWizardContext.Current.InstallManager.ComponentsToInstall.IsIncompatible(prod)) != null ||
                        (incompatiblePair = SimApplicationContext.Current.ProductListingManager.InstalledProducts.IsIncompatible(prod)) != null)
                    {
                        // First rule: the product is incompatible with something selected or with
                        // an installed product, and that product is named in the warning.
                        ProductFilter.SetIncompatibleWarning(incompatiblePair, true, prod);
                    }
                    else if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(prod.ProductInstallGuid))
                    {
                        // Second rule: the product is itself selected. When the selection reports
                        // a root for it, the warning names that root as the product that includes
                        // it.
                        Product parent = SimWizardContext.Current.InstallManager.ComponentsToInstall.GetRoot(prod.ProductInstallGuid);
                        if (parent != null)
                            ProductFilter.SetIncludedWarning(parent, true, prod);
                    }
                    else if ((incompatiblePair = SimWizardContext.Current.InstallManager.ComponentsToInstall.GetSupersede(prod)) != prod)
                    {
                        // Third rule: GetSupersede returns something other than the product
                        // itself, meaning a selected product supersedes it; that product is named
                        // as including it.
                        ProductFilter.SetIncludedWarning(incompatiblePair, true, prod);
                    }
                    else if ((incompatiblePair = prod.Supersedes
                                                      .Select(s => s.Product)
                                                      .Where(p => prod.Updates.All(u => p.Updates.All(u2 => u2.ProductInstallGuid != u.ProductInstallGuid)))
                                                      .Union(prod.Updates
                                                                        .SelectMany(u => u.Product.Supersedes
                                                                                .Select(s => s.Product)))
                                                      .FirstOrDefault(s => SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(s.ProductInstallGuid))) != null)
                    {
                        // Fourth rule: a selected product is either one this product supersedes
                        // (skipping any that share an update GUID with it) or one superseded by
                        // one of its updates. The first match found is named.
                        ProductFilter.SetIncompatibleWarning(incompatiblePair, true, prod);
                    }
                    else if ((incompatiblePair = prod.Dependencies.Select(dep => SimWizardContext.Current.InstallManager.ComponentsToInstall.FirstOrDefault(ci => dep.Product.ContainsInSupersedes(ci.ProductInstallGuid)
                                                                                                           || dep.Product.ContainsIncompatible(ci.ProductInstallGuid)
                                                                                                           || (dep.Product.IsUpdate && dep.Product.Updates.Any(u => u.Product.ContainsInSupersedes(ci.ProductInstallGuid)))))
                                                                   .FirstOrDefault(superseded => superseded != null)) != null)
                    {
                        // Fifth rule: for some dependency, a selected product is superseded by it,
                        // listed as incompatible with it, or, when the dependency is an update,
                        // superseded by one of its updates. The first dependency with a match
                        // decides which selected product is named.
                        ProductFilter.SetIncompatibleWarning(incompatiblePair, true, prod);
                    }
                }
            }

            using (PerformanceLogger.Start("Update items"))
            {
            	foreach (var lvi in productsListView.Items.OfType<ExpandableListViewItem>())
            	{
            		// Every item's key must exist in Unfiltered, since items are created only from
            		// products of the current filter.
            		var prod = _productfilter.Unfiltered[lvi.ItemKey];
            		UpdateListViewItem(prod);
            		lvi.CheckBoxVisibleAlways = true;
            		// ContainsOrSuperseded makes products covered by a newer selected product show
            		// as checked, not only the ones picked directly.
            		lvi.CheckBoxSelectChecked = SimWizardContext.Current.InstallManager.ComponentsToInstall.ContainsOrSuperseded(lvi.ItemKey);
            	}
            }

            productsListView.PanelResumeLayout(true);
            productsListView.IgnoreEvents = false;

            // Next stays enabled only while at least one product is selected.
            winButtonNext.Enabled = (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0);
        }

		#endregion

        #region button events


        private void winButtonNext_Click(object sender, EventArgs e)
        {
            try
            {
                // The Uri is built only to test the format. An absolute path such as "C:\Out"
                // parses as a file URI, while a relative "Out" or an empty box throws
                // UriFormatException.
                var uri = new Uri(winTextBoxOutputLocation.TextBoxArea.Text);
            }
            catch (UriFormatException ex)
            {
                LogActivity.ReportException(string.Format("Invalid Path specified for Package Output"), ex);
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.Install_Path_Invalid, SimSkin.Current.AppName,
                                                                              MessageBoxButtons.OK,
                                                                              MessageBoxIcon.Warning));
                // After the warning, the folder browser opens so the user can pick a valid path,
                // and the click ends without saving anything.
                winButtonBrowseOutputLocation_Click(this, EventArgs.Empty);
                return;
            }

            // Makes sure the stored path ends in a backslash: for "C:\Out", the last backslash is
            // at index 2 but the last character is at 5, so it becomes "C:\Out\".
            int lastBackSlash = winTextBoxOutputLocation.TextBoxArea.Text.LastIndexOf("\\");
            if (winTextBoxOutputLocation.TextBoxArea.Text.Length - 1 != lastBackSlash)
            {
                winTextBoxOutputLocation.TextBoxArea.Text = winTextBoxOutputLocation.TextBoxArea.Text + @"\";
            }
            
            SimWizardContext.Current.PackageBuildManager.PackagePath = winTextBoxOutputLocation.TextBoxArea.Text;
            // The package file name prefix is built from the skin's BrandName followed by
            // "_Install_Package".
            SimWizardContext.Current.PackageBuildManager.PackageFilenamePrefix = SimSkin.Current.BrandName + "_Install_Package";

            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0)
            {
                // Set when any package component of any selected product has an UpgradeCode equal
                // to SIMUpgradeCode; without one, the user is warned and stays on this page.
                bool includesAIM = false;
                foreach (Product prod in SimWizardContext.Current.InstallManager.ComponentsToInstall)
                {
                    IEnumerable<Package> packages = prod.ProductComponents.OfType<ProductComponentPackage>().Select(pcp => pcp.GetEntity());
                    foreach (Package package in packages)
                    {
                        if (package.UpgradeCode == SimApplicationContext.SIMUpgradeCode)
                        {
                            includesAIM = true;
                        }
                    }
                }


                if (!includesAIM)
                {
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(
                                                                string.Format(UIStrings.Package_Install_Build_MissingAIM, SimSkin.Current.AppName,
                                                                                Environment.NewLine), SimSkin.Current.AppName,
                                                                              MessageBoxButtons.OK,
                                                                              MessageBoxIcon.Warning));

                    return;

                }

                // ToList takes a snapshot first, because Remove changes the collection while it is
                // being walked. SIM-type products are never dropped here. When no history has been
                // imported, _installedProducts is empty and nothing is removed.
                foreach (Product p in SimWizardContext.Current.InstallManager.ComponentsToInstall.Where(p => p.ProductType != ProductType.SIM).ToList())
                {
                    if(this._installedProducts.ContainsOrSuperseded(p.ProductInstallGuid))
                    {
                        SimWizardContext.Current.InstallManager.ComponentsToInstall.Remove(p, ProductsTree.RemoveFlags.ForceComponents);
                    }
                }

                // The folder is saved as a current-user setting only after all checks have passed,
                // just before the wizard moves on.
                SimRegistry.SetSimSetting(SimCurrentUserSetting.PackageBuildDir, winTextBoxOutputLocation.TextBoxArea.Text);
                NavigateWizard(WizardStepEventArgs.Next);
            }
            else
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.Product_Selection_Required, SimSkin.Current.AppName,
                                                                              MessageBoxButtons.OK,
                                                                              MessageBoxIcon.Warning));
            }
        }

        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            if (winButtonCancel.DialogResult == DialogResult.Cancel) //This will prevent cancel from propagating all the way up to the app which will cause the app to terminate. 
            {
                winButtonCancel.DialogResult = DialogResult.None;
                ParentForm.DialogResult = DialogResult.None;
            }
            // Navigation to the cancel step happens whether or not the dialog results were reset.
            NavigateWizard(WizardStepEventArgs.Cancel);

        }
       
        private void winButtonBrowseOutputLocation_Click(object sender, EventArgs e)
        {
            // Browsing starts from My Computer. The chosen path gets a trailing backslash unless
            // it already has one: "D:\Builds" becomes "D:\Builds\", while a drive root like "D:\"
            // is kept as it is.
            folderBrowserDialogOutputLocation.RootFolder = Environment.SpecialFolder.MyComputer;
            if (folderBrowserDialogOutputLocation.ShowDialog() == DialogResult.OK)
            {
                            
                int lastBackSlash = folderBrowserDialogOutputLocation.SelectedPath.LastIndexOf("\\");
                if (folderBrowserDialogOutputLocation.SelectedPath.Length - 1 != lastBackSlash)
                {
                    this.winTextBoxOutputLocation.TextBoxArea.Text = folderBrowserDialogOutputLocation.SelectedPath + @"\";
                }
                else
                {
                    this.winTextBoxOutputLocation.TextBoxArea.Text = folderBrowserDialogOutputLocation.SelectedPath;
                }
            
            }        
        }


        private void winCheckBoxShowOlderVersions_Click(object sender, EventArgs e)
        {
            // The check box state is copied into the filter and the list is rebuilt; older
            // versions come in as new items, and unticking hides them again.
            this._productfilter.ShowAllVersions = this.winCheckBoxShowOlderVersions.Checked;
            PopulateView();
        }


        private void winButtonImportProductHistory_Click(object sender, EventArgs e)
        {
            OpenFileDialog importHistoryDialog = new OpenFileDialog();
            importHistoryDialog.Title = UIStrings.ImportInstalledHistoryXml;
            importHistoryDialog.Filter = "XML Files|*.xml|All Files|*.*";
            

            if (importHistoryDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The history file only supplies product GUIDs. An empty result is turned into
                    // an exception, so it lands in the same error message as a read failure.
                    IEnumerable<Guid> installedProductList = PLReader.ReadXmlFileForInstalledProduct(importHistoryDialog.FileName);

                    if (!installedProductList.Any())
                        throw new InvalidOperationException("History file doesn't contain any products.");

                    // GUIDs missing from the current listing are silently skipped. Any exception
                    // thrown before this line leaves the old installed set and filter in place.
                    _installedProducts = new ProductsCollection(ProductsTree.ReturnMode.Normal);

                    _installedProducts.AddRange(
                        installedProductList.Where(p => SimApplicationContext.Current.ProductListingManager.ProductListing.Products.ContainsKey(p))
                        .Select(p => SimApplicationContext.Current.ProductListingManager.ProductListing.Products[p]));

                    // The new filter takes over the category filter, search text and all-versions
                    // flag from the old one, so the controls still match what is shown.
                    ProductFilter previousFilter = _productfilter;
                    _productfilter = ProductFilter.CreateFilterForPackageBuildSelection(SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values, _installedProducts);
                    _productfilter.Filter = previousFilter.Filter;
                    _productfilter.SearchString = previousFilter.SearchString;
                    _productfilter.ShowAllVersions = previousFilter.ShowAllVersions;
                    SimWizardContext.Current.WizardManager.WizardForm.PageTitle = UIStrings.Product_Updates;
                    // Resetting also rebuilds the list against the new filter, whose content now
                    // depends on the imported products.
                    ResetSelectedItems();
                   
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error occured while importing installed products xml.. " + ex.Message, UIStrings.App_Name,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region Display Classes

        /// <summary>
        /// Immutable holder for the three strings shown in an item's columns; it is attached to
        /// each list item as its Item.
        /// </summary>
        private class PackageViewListItem
        {
            public readonly string Name;
            public readonly string Version;
            public readonly string ProductType;
            
            public PackageViewListItem(string name, string version, string producttype)
            {
                Name = name;
                Version = version;
                ProductType = producttype;
            }
        }

        #endregion

    }
}
