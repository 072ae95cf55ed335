/*
 * Drives the wizard page where the user picks a target platform release and then sees which
 * products will be upgraded and which installed products will be uninstalled for it.
 * InitializeView fills the drop-down from PlatformUpdateAvailable, and dicPlatformReleaseName maps
 * each label back to a platform install GUID. Each real selection clears the shared install and
 * uninstall selections in SimWizardContext, reloads the upgrade list, runs a license check, and
 * then loads and preselects the uninstall list. The dependency handlers write additions and
 * removals into InstallManager.ComponentsToInstall and
 * UninstallManager.ComponentsToUninstallDictionary, and those counts also enable or disable Next.
 * The Next handler then checks the port field, applies the offline-docs choice, verifies database
 * settings, asks for confirmation and moves the wizard on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Alvovio.Installation.Automation;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.ErrorHandling;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using static Alvovio.Installation.Model.DBSettingsManager;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.Xml;
using Xceed.Editors;
using Alvovio.Installation.WPF;
using System.Threading.Tasks;
using System.Threading;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Context;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.Managers;

namespace Alvovio.Installation.UI
{
    public partial class UpdateProductsView : BaseView
    {
        #region Members
        /// <summary>
        /// Read once in the constructor from PlatformInstalled. While it is true the port label and
        /// field stay hidden, whatever platform version is chosen.
        /// </summary>
        private bool UHSInstalled { get; set; }
        /// <summary>
        /// Built in the constructor over the current install selection and the unfiltered upgrade
        /// products. Its ItemAdd, ItemRemove and ItemEnable events are handled by the
        /// dependencies_* methods below, and this view also calls AddDependencies, ClearDependents
        /// and the Enable* methods on it directly.
        /// </summary>
        private readonly DependencyHandler dependencies;
        /// <summary>
        /// Products offered for uninstall for the selected platform. It is cleared and refilled on
        /// every drop-down change, so it never mixes entries from two platforms.
        /// </summary>
        private readonly List<Product> uninstallProductList = new List<Product>();
        /// <summary>
        /// Products offered for upgrade for the selected platform. It is refilled on every
        /// drop-down change, and the license context in GetAndSetAvailableProductsForUninstall is
        /// built from its current contents.
        /// </summary>
        private readonly List<Product> upgradeProductList = new List<Product>();
        private WorkingDialog _workingDialog;
        /// <summary>
        /// Upgrade filter taken from the listing manager. Its Unfiltered dictionary, keyed by
        /// install GUID, is where the dependency handlers look products up, so a key missing from
        /// it throws there.
        /// </summary>
        private readonly ProductFilter _productfilter;
        private readonly string formateString = string.Empty;
        /// <summary>
        /// Maps each drop-down label (release name, else short name, else version) to a platform
        /// install GUID. When two platforms yield the same label, the first one seen keeps it and
        /// later ones are dropped. Every drop-down text other than None is used as a key here, so
        /// the drop-down may only hold keys of this map.
        /// </summary>
        private readonly Dictionary<string, Guid> dicPlatformReleaseName = new Dictionary<string, Guid>();
        private Thread _populatingViewThread;     
        #endregion

        #region Class Initialization & Destruction
        /// <summary>
        /// Product warnings are reset before any control exists. The drop-down handler is attached
        /// last, after the dependency handler is ready, and before InitializeView fills the
        /// drop-down.
        /// </summary>
        public UpdateProductsView()
        {
            SimApplicationContext.Current.ProductListingManager.ResetProductWarnings();
            InitializeComponent();

            //set the uhs port
            winTextUHSPort.TextBoxArea.Text = Convert.ToString(SimRegistry.GetUHSPort(8080));
            // Messages the validation provider shows for the port field. The designer gives that
            // field a criterion that wants a trimmed, required integer and checks it when focus is
            // lost.
            validationProvider1.DefaultValidationMessages.RequiredField = UIStrings.UHSFieldRequired;
            validationProvider1.DefaultValidationMessages.DataType = UIStrings.InvalidValue;
            validationProvider1.DefaultValidationMessages.RegularExpression = UIStrings.InvalidValue;
            
            // Both port controls start hidden. They are shown later only for a platform of 8.0.0
            // or later while UHS is not installed.
            lblUHS.Visible = false;
            winTextUHSPort.Visible = false;

            UHSInstalled = SimApplicationContext.Current.ProductListingManager.PlatformInstalled;
            // Visually, we don't want the selected item - we want the selected value.
            productsListView.SelectedItemColor = SimSkin.Current.SelectedProductColor;
            // Add the columns
            productsListView.ListColumns.Add(new ListColumn(UIStrings.Name, UIStrings.TooltipProduct, new ListColumnStyle(SizeType.Percent, 100), new ItemComparer("Name")));
            // The version column sorts with the StringVersion compare type, while the name column
            // uses the default item comparison.
            productsListView.ListColumns.Add(new ListColumn(UIStrings.Version, UIStrings.TooltipVersion, new ListColumnStyle(SizeType.Absolute, 100), new ItemComparer("Version", SpecialItemCompareType.StringVersion)));

            // The uninstall list gets the same two columns and widths as the upgrade list, so the
            // two lists line up on the page.
            productListViewForUninstall.ListColumns.Add(new ListColumn(UIStrings.Name, UIStrings.TooltipProduct, new ListColumnStyle(SizeType.Percent, 100), new ItemComparer("Name")));
            productListViewForUninstall.ListColumns.Add(new ListColumn(UIStrings.Version, UIStrings.TooltipVersion, new ListColumnStyle(SizeType.Absolute, 100), new ItemComparer("Version", SpecialItemCompareType.StringVersion)));

            _productfilter = SimApplicationContext.Current.ProductListingManager.ProductsToUpgradeFilter;

            // The third argument is the inverse of ShowAllVersions. So when every version is
            // shown, the handler is built with that flag false.
            dependencies = new DependencyHandler(SimWizardContext.Current.InstallManager.ComponentsToInstall, _productfilter.Unfiltered.Values, !_productfilter.ShowAllVersions);
            dependencies.ItemAdd += dependencies_ItemAdd;
            dependencies.ItemRemove += dependencies_ItemRemove;
            dependencies.ItemEnable += dependencies_ItemEnable;
            // Automatic selection of the latest dependency in a group is switched on only when the
            // filter shows all versions.
            dependencies.AutoSelectLatestDependencyInGroup = _productfilter.ShowAllVersions;

            dropDownFilter.SelectedItemChanged += dropDownFilter_SelectedItemChanged;                                     
        }
        #endregion

        public override string PageTitle
        {
            get { return UIStrings.Product_Updates; }
        }

        public override string HelpText
        {
            get { return UIStrings.Select_Update_Products; }
        }

        public override void CleanupView()
        {
        }

        /// <summary>
        /// The method is async void, so callers do not wait for it. base.InitializeView runs only
        /// after the drop-down and visibility work has finished. Errors from that work are logged
        /// inside it and are not passed on here.
        /// </summary>
        public override async void InitializeView()
        {
            // Awaiting the delay hands control back to the caller for 100 ms before the population
            // work begins.
            await Task.Delay(100);
            using (PerformanceLogger.Start("UpdateView populate items"))                             
                 await PopulatingDropDownAndListViewsItems();
            base.InitializeView();
        }

        /// <summary>
        /// Fills the drop-down with platform labels in descending string order and selects the
        /// first one. It then sets the visibility of the port controls and of the offline-docs
        /// checkbox. Any exception is logged and swallowed, which leaves the controls in whatever
        /// state they had reached.
        /// </summary>
        public async Task PopulatingDropDownAndListViewsItems()
        {                     
            try
            {
                // Write index into platformNameSorted while the dictionary keys are copied out.
                int i = 0;

                foreach (Product platformProduct in SimApplicationContext.Current.ProductListingManager.PlatformUpdateAvailable)
                {
                    // Only platform products whose ReleaseType text differs from "Regular_Release"
                    // get a drop-down entry.
                    if (platformProduct.IsPlatform && !platformProduct.ReleaseType.ToString().Equals("Regular_Release"))
                    {
                            // The label falls back from ReleaseName to ReleaseShortName to
                            // Version, taking the first one that is not null or empty.
                            if (!string.IsNullOrEmpty(platformProduct.ReleaseName))
                            {
                                if (!dicPlatformReleaseName.ContainsKey(platformProduct.ReleaseName))
                                {
                                    dicPlatformReleaseName.Add(platformProduct.ReleaseName, platformProduct.ProductInstallGuid);
                                }
                            }
                            else if (!string.IsNullOrEmpty(platformProduct.ReleaseShortName))
                            {
                                if (!dicPlatformReleaseName.ContainsKey(platformProduct.ReleaseShortName))
                                {
                                    dicPlatformReleaseName.Add(platformProduct.ReleaseShortName, platformProduct.ProductInstallGuid);
                                }
                            }
                            else
                            {
                                if (!dicPlatformReleaseName.ContainsKey(platformProduct.Version))
                                {
                                    dicPlatformReleaseName.Add(platformProduct.Version, platformProduct.ProductInstallGuid);
                                }
                            }
                        
                    }
                }

                // The array is sized to the map, so it holds exactly one slot per distinct label.
                string[] platformNameSorted = new string[dicPlatformReleaseName.Count];
                foreach (KeyValuePair<string, Guid> kvPair in dicPlatformReleaseName)
                {
                    platformNameSorted[i] = kvPair.Key;
                    i++;
                }

                // This is a string sort, and the reverse makes the order descending. For example,
                // labels "8.5" and "8.6" become "8.6", "8.5", so the entry selected first is the
                // greatest string.
                Array.Sort(platformNameSorted);
                Array.Reverse(platformNameSorted);
                // The test uses the raw update count, not the map. With no updates at all, the
                // drop-down holds only the None entry and the port controls are left as they were.
                if (SimApplicationContext.Current.ProductListingManager.PlatformUpdateAvailable.Count == 0)
                {
                    dropDownFilter.Items.Clear();
                    dropDownFilter.Items.Add(UIStrings.None);
                    dropDownFilter.SelectedItem = dropDownFilter.Items[0];
                }
                else
                {

                    dropDownFilter.Items.Clear();
                    dropDownFilter.Items.AddRange(platformNameSorted);
                    dropDownFilter.SelectedItem = dropDownFilter.Items[0];

                    // The version is taken from the current install selection. The port controls
                    // appear when it is at least 8.0.0 and UHS is not installed, and are hidden
                    // otherwise.
                    if (SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall) >= new Version(8, 0, 0) && !UHSInstalled)
                    {
                        lblUHS.Visible = true;
                        winTextUHSPort.Visible = true;
                    }
                    else
                    {
                        lblUHS.Visible = false;
                        winTextUHSPort.Visible = false;
                    }
                }

                // Guid.Empty stands for "no platform selected" in the checkbox test below.
                Guid selectedGUID = Guid.Empty;
                String selecteditem = dropDownFilter.SelectedItemText;

                // Any text other than None is looked up in the map. A text that is not a key
                // throws KeyNotFoundException, and the catch below logs it.
                if (selecteditem != UIStrings.None)
                {
                    selectedGUID = dicPlatformReleaseName[selecteditem];
                }

                // The checkbox is hidden if no platform is selected, if the selected platform's
                // upgrade set is below 8.5.4400, or if no installed product in state Install is of
                // type UnifiedHelpSystem. Because || short-circuits, GetProductsforUpgrade is not
                // called when the GUID is empty.
                if (selectedGUID == Guid.Empty || Utils.GetPlatfromVersion(SimApplicationContext.Current.ProductListingManager.GetProductsforUpgrade(selectedGUID)) < new Version(8, 5, 4400)
                    || SimApplicationContext.Current.ProductListingManager.GetInstalledProducts().Where(p => p.Value.InstallState == InstallState.Install).All(product => !product.Value.ProductType.Equals(Constants.ProductType.UnifiedHelpSystem))) // Delete offline doc is supported from 8.5.4400
                {
                    winCheckBoxDeleteOfflineDocs.Visible = false;
                }
                else
                {
                    winCheckBoxDeleteOfflineDocs.Visible = true;
                }
            }
            catch (Exception ex)
            {
                // The message names InitializeDropDownAndListViews rather than this method. Search
                // the logs for that text.
                LogActivity.ReportError("Exception Occured at Function InitializeDropDownAndListViews() : ex: " + ex);
            }
            await Helpers.TaskExtensions.Completed();
        }
        #region Overrides
        protected override void OnHandleDestroyed(EventArgs e)
        {
        }
        /// <summary>
        /// EnableVerboseWarnings is reached through the type, so flipping it changes warning text
        /// for every Product, not only the ones on this page.
        /// </summary>
        public void ToggleVerbose()
        {
            Product.EnableVerboseWarnings = !Product.EnableVerboseWarnings;
        }

        #endregion

        #region Events
        /// <summary>
        /// Choosing None does nothing. Any other choice first wipes both shared selections and both
        /// lists, so nothing picked for an earlier platform survives. The upgrade load must run
        /// before the uninstall load, because the uninstall step reads upgradeProductList and the
        /// upgrade list's items.
        /// </summary>
        private async void dropDownFilter_SelectedItemChanged(object sender, EventArgs e)
        {
            String selectedItem = dropDownFilter.SelectedItemText;
            if (dropDownFilter.SelectedItemText != UIStrings.None)
            {
                SimWizardContext.Current.InstallManager.ComponentsToInstall.Clear();
                SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Clear();
                productsListView.ClearItems();
                productListViewForUninstall.ClearItems();
                // The label must be a map key; it came from platformNameSorted, which is built
                // from the map's keys.
                Guid selectedGUID = dicPlatformReleaseName[selectedItem];
                // One busy dialog covers both loads and is disposed only after both awaited calls
                // return.
                using (BusyDialog.Get(UIStrings.Initializing, BusyDialogType.ShowImmediately))
                {
                    using (Alvovio.Installation.Model.IProgress overallProgress = Alvovio.Installation.Model.Progress.GetProgress(1.0))
                    {
                        overallProgress.SetStepsCount(2);
                        await GetAvailableProductsForUpgrade(selectedGUID);
                        await GetAndSetAvailableProductsForUninstall(selectedGUID);
                    }
                }
            }
        }
        /// <summary>
        /// Refills upgradeProductList for the given platform. The list view is touched only when
        /// the result is not empty. Errors are logged under the older name
        /// GetAndSetAvailableProductsForUpgrade and are not rethrown.
        /// </summary>
        private async Task GetAvailableProductsForUpgrade(Guid platformGUID)
        {
            try
            {
                upgradeProductList.Clear();
                // Populate the list of products that can be upgraded based on the current filter settings
                upgradeProductList.AddRange(SimApplicationContext.Current.ProductListingManager.GetProductsforUpgrade(platformGUID));

                if (upgradeProductList.Count > 0)
                {
                    await AddProductsToListView(upgradeProductList, productsListView, true, true, false);
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportError("Exception Occured at Function GetAndSetAvailableProductsForUpgrade() :: ex: " + ex);
            }
        }

        /// <summary>
        /// The productsListView parameter hides the field of the same name, so every list operation
        /// here acts on the list passed in. IsInstall true marks the upgrade list: items get
        /// descriptions, stay expanded, and the port controls are re-evaluated. IsInstall false
        /// marks the uninstall list: items get the check handler and are collapsed.
        /// </summary>
        private async Task AddProductsToListView(IEnumerable<Product> prodList, Controls.ListView productsListView, bool IsInstall, bool resizeForNoCheckbox, bool showCheckboxes)
        {
            // Off the UI thread, the method calls itself again on the UI thread through Invoke and
            // then returns at once.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)delegate ()
                {
                    AddProductsToListView(prodList, productsListView, IsInstall, resizeForNoCheckbox, showCheckboxes);
                });
                return;
            }
            using (Alvovio.Installation.Model.IProgress overallProgress = Alvovio.Installation.Model.Progress.GetProgress(1.0))
            {
                // Four increments follow: after the items are created, after they are added, after
                // layout resumes, and after the refresh.
                overallProgress.SetStepsCount(4);

                List<IListViewItem> installNewProductsListViewItems = new List<IListViewItem>();

                //1. Create the new list items
                using (PerformanceLogger.Start("Add products for upgrade"))
                using (var progress = Model.Progress.GetProgress(1.0))
                {        
                    // Step 1: Create all the new ExpandableListViewItem first
                    //for install  
                    progress.SetStepsCount(prodList.Count());

                    // Items are built on the thread pool, with at most one worker per processor.
                    // They arrive in no fixed order, which is why they are sorted before being
                    // added.
                    await Task.Run(() =>
                    {
                        Parallel.ForEach(prodList, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, prod =>
                        {
                            var item = new ExpandableListViewItem()
                            {
                                ResizeForNoCheckBox = resizeForNoCheckbox,
                                ItemColumn1Width = 240,
                                ItemColumn2Width = 100,
                                ShowCheckBox = showCheckboxes
                            };
                            // Only uninstall items react to their checkbox, which keeps
                            // UninstallManager.ComponentsToUninstallDictionary in step with what
                            // the user ticks.
                            if (!IsInstall)
                            {
                                item.CheckChanged += expandableListViewItem_CheckChanged;
                            }
                            item.HideButtons = true;
                            var listItem = new UpdateProductsViewListItem(prod.Name, prod.Version);
                            item.Item = listItem;

                            // The key is the product install GUID. The visibility pass, the check
                            // handler and the dependency handlers all look products up by it.
                            item.ItemKey = prod.ProductInstallGuid;
                            item.ItemEnabled = prod.Enabled;
                            item.ItemImage = GetProductIconImage(prod);
                            item.ItemColumn1Text = listItem.Name;
                            item.ItemColumn2Text = listItem.Version;

                            // Descriptions are shown only on upgrade items; uninstall items get an
                            // empty description.
                            item.ItemDescriptionText = IsInstall ? prod.Description : string.Empty;

                            foreach (Xml.InformationLink link in prod.InformationLinks)
                            {
                                UI.Controls.InformationLink tmpLink =
                                    new UI.Controls.InformationLink(link.LinkText, link.Url);
                                item.InformationLinks.Add(tmpLink); // Use the adder we created - allows other things to happen in the future if necessary
                            }
                            // A plain List is not thread-safe, and several workers add to it at
                            // once, so every add is locked.
                            lock (installNewProductsListViewItems)
                            {
                                installNewProductsListViewItems.Add(item);
                            }
                            progress.Increment();
                         

                        });
                    });
                }
                await overallProgress.IncrementAsync();
                //2. Suspend the panel layout  
                productsListView.PanelSuspendLayout();
                // While IgnoreEvents is true, SelectProductsForUpgrade and
                // SelectProductsForUninstall skip this list entirely.
                productsListView.IgnoreEvents = true;
                using (PerformanceLogger.Start("Add products for upgrade to panel view"))
                {
                    // Sorted by the name column using default string ordering, so the visible
                    // order does not depend on which worker finished first.
                    List<IListViewItem> newItems = installNewProductsListViewItems.OrderBy(
                           li => ((ExpandableListViewItem)li).ItemColumn1Text).ToList();
                    productsListView.ItemsAddRange(newItems);
                }
                await overallProgress.IncrementAsync();
                //3. Setting properties
                using (PerformanceLogger.Start("Set visibility for items "))
                {
                    // This walks every item now in the list. The drop-down handler clears the
                    // lists first, so on that path it sees only the items just added.
                    foreach (IListViewItem item in productsListView.Items)
                    {
                        Product prod = null;
                        // An item whose key is not in the global ProductListing is hidden, not
                        // removed, so it still counts in Items.Count.
                        if (SimApplicationContext.Current.ProductListingManager.ProductListing.Products.ContainsKey(item.ItemKey))
                            prod = SimApplicationContext.Current.ProductListingManager.ProductListing.Products[item.ItemKey];

                        if (prod == null)
                        {
                            item.Visible = false;
                            continue;
                        }

                        item.Visible = true;

                        var expandItem = (ExpandableListViewItem)item;
                        // Uninstall items are shown collapsed; upgrade items keep their default
                        // expanded state.
                        if (!IsInstall) { expandItem.ShowExpanded = false; }

                        // The warning shows when the product has any warnings. The icon is
                        // Blocking when WarningsSeverity is at Incompatible or above, and
                        // NonBlocking otherwise.
                        expandItem.ShowWarning = prod.Warnings.Count > 0;
                        expandItem.WarningText = prod.WarningsSummary;
                        expandItem.WarningIconType = prod.WarningsSeverity >= ProductWarningKey.WarningReason.Incompatible ? WarningIconType.Blocking : WarningIconType.NonBlocking;

                    }
                }
                //4.Resume the layout panel then refresh the productsListView to show changes
                productsListView.PanelResumeLayout(false);
                // Events are restored only after the bulk add and the property pass, so selection
                // code does not run on a half-filled list.
                productsListView.IgnoreEvents = false;
                await overallProgress.IncrementAsync();
                // The refresh runs after the layout has resumed so the new items are drawn in
                // their final places.
                using (PerformanceLogger.Start("Refresh items"))
                    productsListView.Refresh();
                await overallProgress.IncrementAsync();                 
                
                //5. Toggle UHS visibility

                var platformProduct = new ProductsCollection(ProductsTree.ReturnMode.Normal);
                // The collection holds only the products passed in, so the version check below
                // looks at this list alone, not at the whole selection.
                platformProduct.AddRange(prodList);
                // Evaluated against the products just passed in; only the upgrade list sets the
                // visibility of the port field.
                if (IsInstall && SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(platformProduct) >= new Version(8,0,0) && !UHSInstalled)
                {
                    // These two show statements run only for the upgrade list.
                    lblUHS.Visible = true;
                    winTextUHSPort.Visible = true;
                }
                else if (IsInstall)
                {
                    // For the uninstall list neither branch runs, so the port visibility set by
                    // the upgrade load stays in place.
                    lblUHS.Visible = false;
                    winTextUHSPort.Visible = false;
                }
            }
        }

        /// <summary>
        /// This also commits the upgrade selection and runs the license check before it loads the
        /// uninstall list. The license context is swapped in only for the check and then put back.
        /// The two labels report counts from the upgrade list items and from the uninstall
        /// dictionary. Exceptions are logged and swallowed.
        /// </summary>
        private async Task GetAndSetAvailableProductsForUninstall(Guid platformGUID)
        {
            try
            {
                // Populate the list of products that can be upgraded based on the current filter settings
                SelectProductsForUpgrade();
                // do license check for all upgrades.

                SimLicenseContext licenseContext = new SimLicenseContext(upgradeProductList, platformGUID);

                // SetContext hands back the previous context, which is put back after the check so
                // the license manager ends in its earlier state.
                ISimContext oldLicenseContext = LicenseManager.Instance.SetContext(licenseContext, false);
                LicenseManager.Instance.RefreshLicenses(true, false);

                // NOTE: we do this even if ComponentsToInstall.Count is zero because this is how we update the user on the 
                // licensing status when the user deselects all the products to be updated.
                if (upgradeProductList.Count > 0 && SimWizardContext.Current.InstallManager.ComponentsToInstall.RequireLicenses
                    && !LicenseManager.Instance.Licenses.Values.Where(l => l.Count > 0 && l.IsApplicable).ToList().Any(x => x.AllowProductUpgrade))
                {
                    // Reached when there are upgrade products, the selection requires licenses,
                    // and no applicable license with a count above zero allows product upgrade.
                    // The label turns red and Next is disabled. Later calls to
                    // UpdateSelectedIncompatibleProducts on this path set Next again from the
                    // uninstall count.
                    labelUpgradeBasedOnSelectionAbove.Text = String.Format(UIStrings.Product_to_Upgrade_License_Required, productsListView.Items.Count);
                    labelUpgradeBasedOnSelectionAbove.ForeColor = Color.Red;
                    winButtonNext.Enabled = false;
                    // A DateTime.MinValue result picks the message that has no date; any other
                    // value is shown as a short date using the "d" format.
                    var releaseTime = licenseContext.GetReleaseTimeForPlatform(platformGUID);
                    SimApplicationContext.Current.PromptUser((releaseTime != DateTime.MinValue) ? MessageBoxSIM.Create(
                        string.Format(UIStrings.Product_to_Upgrade_License_RequiredMsg, releaseTime.ToString("d")),
                        SimSkin.Current.AppName, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation) : MessageBoxSIM.Create(UIStrings.Product_to_Upgrade_License_RequiredMsgNoTime,
                        SimSkin.Current.AppName, MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation));
                }
                else
                {
                    // The count is the number of upgrade list items. Zero and one use the singular
                    // text, anything larger the plural, and the colour goes back to the normal
                    // text colour.
                    labelUpgradeBasedOnSelectionAbove.ForeColor = SystemColors.ControlText;
                    if (productsListView.Items.Count <= 1)
                    {
                        labelUpgradeBasedOnSelectionAbove.Text = String.Format(UIStrings.Product_to_Upgrade, productsListView.Items.Count);
                    }
                    else if (productsListView.Items.Count > 1)
                    {
                        labelUpgradeBasedOnSelectionAbove.Text = String.Format(UIStrings.Products_to_Upgrade, productsListView.Items.Count);
                    }
                }

                // The previous context is restored, and licenses refreshed again, only when one
                // existed before the swap.
                if (oldLicenseContext != null)
                {
                    LicenseManager.Instance.SetContext(oldLicenseContext, false);
                    LicenseManager.Instance.RefreshLicenses(true, false);
                }


                // The list is replaced, not appended to, so entries from an earlier platform are
                // gone.
                uninstallProductList.Clear();
                uninstallProductList.AddRange(SimApplicationContext.Current.ProductListingManager.GetProductsforUninstall(platformGUID));

                if (uninstallProductList.Count > 0)
                {
                    // With uninstall products present, the upgrade list shrinks to one row. That
                    // frees the designer's row 3 for the uninstall label and row 4 for the
                    // uninstall list.
                    tableLayoutPanelMain.SetRowSpan(productsListView, 1);
                    productListViewForUninstall.Visible = true;
                    labelUninstallBasedOnSelectionabove.Visible = true;
                    linkHelpText1.Visible = true;
                    // IsInstall false: items get checkboxes and the check handler, and nothing is
                    // resized for a missing checkbox.
                    await AddProductsToListView(uninstallProductList, productListViewForUninstall, false, false, true);

                }

                // An empty uninstall list hides its label, help link and list, and gives the
                // upgrade list its three rows back. Otherwise every enabled uninstall item is
                // preselected.
                if (productListViewForUninstall.Items.Count == 0)
                {
                    if (productListViewForUninstall.Visible)
                    {
                        productListViewForUninstall.Visible = false;
                        labelUninstallBasedOnSelectionabove.Visible = false;
                        linkHelpText1.Visible = false;
                        tableLayoutPanelMain.SetRowSpan(productsListView, 3);
                    }
                }
                else
                {
                    SelectProductsForUninstall();
                }
                // This label counts the dictionary, not the list. It can differ from the list size
                // when items are disabled or entries came from elsewhere.
                if (SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count <= 1)
                {
                    labelUninstallBasedOnSelectionabove.Text = String.Format(UIStrings.Product_to_Uninstall, SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count);
                }
                else if (SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count > 1)
                {
                    labelUninstallBasedOnSelectionabove.Text = String.Format(UIStrings.Products_to_Uninstall, SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count);
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportError("Exception Occured at Function GetAndSetAvailableProductsForUninstall() :: " + ex);
            }


        }
        /// <summary>
        /// Called from worker threads while items are built and from the UI thread in
        /// dependencies_ItemEnable.
        /// </summary>
        private Image GetProductIconImage(Product product)
        {
            return product.Icon.Image;
        }

        /// <summary>
        /// Holds the name and version captured when the item was built; it is stored as the item's
        /// Item and feeds its two column texts.
        /// </summary>
        class UpdateProductsViewListItem
        {
            public readonly string Name;
            public readonly string Version;

            public UpdateProductsViewListItem(string name, string version)
            {
                Name = name;
                Version = version;
            }
        }

        /// <summary>
        /// For each upgrade item: an enabled one is added to the install selection and its
        /// dependencies are added; a disabled one is removed and its dependents are cleared. The
        /// handlers are called directly with this view as sender. A key missing from
        /// _productfilter.Unfiltered throws.
        /// </summary>
        public void SelectProductsForUpgrade()
        {
            // Fire the item checkchange - we explicitly control whether we want to handle this or not - this is a critical path.
            if (!productsListView.IgnoreEvents)
            {
                foreach (ExpandableListViewItem li in productsListView.Items)
                {
                    if (li.ItemEnabled)
                    {
                        Product prod = _productfilter.Unfiltered[li.ItemKey];
                        dependencies_ItemAdd(this, new DependencyItemEventArgs(li.ItemKey));
                        dependencies.AddDependencies(prod);
                    }
                    else
                    {
                        Product prod = _productfilter.Unfiltered[li.ItemKey];
                        dependencies_ItemRemove(this, new DependencyItemEventArgs(li.ItemKey));
                        dependencies.ClearDependents(prod);
                    }
                }
            }
        }

        /// <summary>
        /// Ticking adds the product to the uninstall dictionary; unticking removes it and clears
        /// its dependents. The product is looked up in the global ProductListing, which throws for
        /// an unknown key.
        /// </summary>
        private void expandableListViewItem_CheckChanged(object sender, EventArgs e)
        {
            ExpandableListViewItem item = (ExpandableListViewItem)sender;
            if (item.CheckBoxSelectChecked)
            {
                var prod = SimApplicationContext.Current.ProductListingManager.ProductListing.Products[item.ItemKey];
                dependencies_ItemAddforUninstall(new DependencyItemEventArgs(item.ItemKey));
            }
            else
            {
                var prod = SimApplicationContext.Current.ProductListingManager.ProductListing.Products[item.ItemKey];
                dependencies_ItemRemoveforUninstall(new DependencyItemEventArgs(item.ItemKey));

                dependencies.ClearDependents(prod);
            }
            // Singular text for zero or one entry, plural for more, counted from the shared
            // uninstall dictionary.
            if (SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count <= 1)
            {
                labelUninstallBasedOnSelectionabove.Text = String.Format(UIStrings.Product_to_Uninstall, SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count);
            }
            else if (SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count > 1)
            {
                labelUninstallBasedOnSelectionabove.Text = String.Format(UIStrings.Products_to_Uninstall, SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count);
            }
        }

        /// <summary>
        /// Every enabled uninstall item is ticked and then locked by setting CheckBoxEnabled to
        /// false, so the user cannot untick it. Disabled items stay unticked and are not queued.
        /// Adding twice is harmless, because dependencies_ItemAddforUninstall checks the key first.
        /// </summary>
        public void SelectProductsForUninstall()
        {
            // Fire the item checkchange - we explicitly control whether we want to handle this or not - this is a critical path.
            if (!productListViewForUninstall.IgnoreEvents)
            {
                foreach (ExpandableListViewItem li in productListViewForUninstall.Items)
                {
                    if (li.ItemEnabled)
                    {
                        li.CheckBoxSelectChecked = true;
                        li.CheckBoxEnableOrDisable = true;
                        li.CheckBoxEnabled = false;
                        dependencies_ItemAddforUninstall(new DependencyItemEventArgs(li.ItemKey));
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the warning, icon and enabled state of the product in whichever of the two
        /// lists holds it. The upgrade item gets the product's WarningsSummary, while the uninstall
        /// item gets formateString. Both look the product up in _productfilter.Unfiltered.
        /// </summary>
        private void dependencies_ItemEnable(object sender, DependencyItemEventArgs e)
        {
            // If the products listview contains the item, it's checked
            if (productsListView.ContainsItem(e.ProductGuid))
            {
                ExpandableListViewItem item = (ExpandableListViewItem)productsListView.GetItemByKey(e.ProductGuid);
                var prodEnable = _productfilter.Unfiltered[e.ProductGuid];
                // Here the warning follows the product's Enabled state, whereas the initial load
                // decides by warning count.
                item.ShowWarning = !prodEnable.Enabled;
                item.WarningText = prodEnable.WarningsSummary;
                item.WarningIconType = prodEnable.WarningsSeverity >= ProductWarningKey.WarningReason.Incompatible ? WarningIconType.Blocking : WarningIconType.NonBlocking;
                item.ItemImage = GetProductIconImage(prodEnable);
                item.ItemEnabled = prodEnable.Enabled;
            }
            if (productListViewForUninstall.ContainsItem(e.ProductGuid))
            {
                ExpandableListViewItem item = (ExpandableListViewItem)productListViewForUninstall.GetItemByKey(e.ProductGuid);
                var prodEnableincom = _productfilter.Unfiltered[e.ProductGuid];
                item.ShowWarning = !prodEnableincom.Enabled;
                item.WarningText = formateString;
                item.WarningIconType = prodEnableincom.WarningsSeverity >= ProductWarningKey.WarningReason.Incompatible ? WarningIconType.Blocking : WarningIconType.NonBlocking;
                item.ItemImage = GetProductIconImage(prodEnableincom);
                item.ItemEnabled = prodEnableincom.Enabled;
            }
        }

        /// <summary>
        /// Removes the product from the install selection together with its parent products,
        /// re-enables products that its selection had blocked or included, and then sets Next from
        /// the install count. The wait cursor and IgnoreEvents are set only for the duration of
        /// this handler.
        /// </summary>
        private void dependencies_ItemRemove(object sender, DependencyItemEventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            productsListView.IgnoreEvents = true;

            Product prod = _productfilter.Unfiltered[e.ProductGuid];

            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(prod.ProductInstallGuid))
            {
                SimWizardContext.Current.InstallManager.ComponentsToInstall.Remove(prod.ProductInstallGuid, ProductsTree.RemoveFlags.ParentProducts);
            }

            dependencies.EnableIncompatibleProducts(prod);
            dependencies.EnableIncludedProducts(prod);

            UpdateSelectedProducts();

            productsListView.IgnoreEvents = false;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// A product already in the selection is left alone. A platform product is added only if it
        /// is the platform chosen in the drop-down, so other platform versions that come in through
        /// dependencies are skipped. Non-platform products are always added.
        /// </summary>
        private void dependencies_ItemAdd(object sender, DependencyItemEventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            productsListView.IgnoreEvents = true;
            Product prod = _productfilter.Unfiltered[e.ProductGuid];
            if (!SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(prod.ProductInstallGuid))
            {
                // The predicate passed to Add is true only for entries that are neither installed
                // nor superseded by an installed product.
                bool AllPredicate(ProductsCollection.ProductSelectionInfo ps) => !SimApplicationContext.Current.ProductListingManager.InstalledProducts.ContainsOrSuperseded(ps.Product.ProductInstallGuid);

                // The drop-down text is used as a map key, so this line needs a real platform
                // label to be selected.
                if (prod.IsPlatform && (prod.ProductInstallGuid == dicPlatformReleaseName[(dropDownFilter.SelectedItemText)]))
                    SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(prod, AllPredicate);
                else if (!prod.IsPlatform)
                    SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(prod, AllPredicate);
            }

            UpdateSelectedProducts();

            productsListView.IgnoreEvents = false;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Queues the product for uninstall by install GUID, ignoring duplicates, and then sets
        /// Next from the uninstall count.
        /// </summary>
        private void dependencies_ItemAddforUninstall(DependencyItemEventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            productListViewForUninstall.IgnoreEvents = true;

            Product ProductInstall = SimApplicationContext.Current.ProductListingManager.ProductListing.Products[e.ProductGuid];
            if (!SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.ContainsKey(ProductInstall.ProductInstallGuid))
            {
                SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Add(ProductInstall.ProductInstallGuid, ProductInstall);
            }

            UpdateSelectedIncompatibleProducts();

            productListViewForUninstall.IgnoreEvents = false;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Removes the product from the uninstall dictionary if present and re-enables what it had
        /// blocked or included. Next is then set from the install count, not the uninstall count.
        /// </summary>
        private void dependencies_ItemRemoveforUninstall(DependencyItemEventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            productListViewForUninstall.IgnoreEvents = true;

            Product prod = SimApplicationContext.Current.ProductListingManager.ProductListing.Products[e.ProductGuid];

            if (SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.ContainsKey(prod.ProductInstallGuid))
            {
                SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Remove(prod.ProductInstallGuid);
            }

            dependencies.EnableIncompatibleProducts(prod);
            dependencies.EnableIncludedProducts(prod);
            UpdateSelectedProducts();

            productListViewForUninstall.IgnoreEvents = false;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// After this runs, Next is enabled exactly when at least one component is selected for
        /// install.
        /// </summary>
        private void UpdateSelectedProducts()
        {
            productsListView.IgnoreEvents = true;
            foreach (IListViewItem li in productsListView.Items)
            {
                if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(li.ItemKey))
                {
                }
            }
            productsListView.IgnoreEvents = false;
            winButtonNext.Enabled = SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0;
        }

        /// <summary>
        /// After this runs, Next is enabled exactly when at least one product is queued for
        /// uninstall. Whichever of this method and UpdateSelectedProducts ran last decides the
        /// button's state.
        /// </summary>
        private void UpdateSelectedIncompatibleProducts()
        {
            productListViewForUninstall.IgnoreEvents = true;
            foreach (IListViewItem li in productListViewForUninstall.Items)
            {
                if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Contains(li.ItemKey))
                {
                }
            }
            productListViewForUninstall.IgnoreEvents = false;
            winButtonNext.Enabled = SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count > 0;
        }
        #endregion

        /// <summary>
        /// The message box is shown only when OpenHelpLink returns false.
        /// </summary>
        private void linkHelpText_Click(object sender, EventArgs e)
        {        
            if (!Alvovio.Installation.InstallClasses.Utils.Utils.OpenHelpLink("https://help.example/docs/DOC11094"))
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(String.Format(UIStrings.Help_For_Upgraded_Products, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information));
        }

        /// <summary>
        /// Shows the explanation for the uninstall list in a message box, with Environment.NewLine
        /// passed into the format string.
        /// </summary>
        private void linkHelpText1_Click(object sender, EventArgs e)
        {
            SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(String.Format(UIStrings.Help_For_Incompatible_Products, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information));
        }

        /// <summary>
        /// Only a visible port field is validated; a hidden one always passes. Next is disabled
        /// during the check, and the finally block re-enables it on every exit, whatever state it
        /// had before the call.
        /// </summary>
        private bool validateFormComplete()
        {
            try
            {
                winButtonNext.Enabled = false;

                bool result = true;
                if (winTextUHSPort.Visible && !validationProvider1.Validate(this.winTextUHSPort, false, false))
                {
                    result = false;
                    LogActivity.ReportWarning(String.Format("UHS port {0} did not pass validation.", this.winTextUHSPort.TextBoxArea.Text));
                }

                return result;
            }
            finally
            {
                winButtonNext.Enabled = true;
            }
        }

        /// <summary>
        /// Queues UHS items for uninstall. For installed platforms at or above 8.5.5032.0 it scans
        /// installed UHS products for one upgrade code. Below that it scans installed UnifiedClient
        /// products for another upgrade code and wraps the found package in a stand-alone Product.
        /// Entries go into the shared uninstall dictionary and are skipped if their key is already
        /// there.
        /// </summary>
        private static void SetUHSForUninstall()
        {
            // This is the threshold that the installed platform version is compared with to choose
            // between the two scan modes.
            Version uHS863Version = new Version(8, 5, 5032, 0);

            ProductComponentPackage compPackage = null;
            IEnumerable<Product> availProducts;
            Guid upgradeCode;
            bool pkgToSetAsLegacy = false;
            Product uhsinstalledProd = null;
            // At or above the threshold only UnifiedHelpSystem products are scanned, and the
            // legacy flag stays false.
            if (Utils.GetInstalledPlatformVersion(true) >= uHS863Version)
            {
                // UHS 8.6 upgrade code
                availProducts = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts().Values.Where(p => p.InstallState == InstallState.Install && p.ProductType == Constants.ProductType.UnifiedHelpSystem);
                upgradeCode = new Guid("687A4E37-D295-4420-990E-FE02E159D511"); // UHS 86 upgrade code
            }
            else
            {
                // scan-and-deliver-components, 8.5 with non-pl package version
                availProducts = SimApplicationContext.Current.ProductListingManager.GetInstalledProducts().Values.Where(p => p.InstallState == InstallState.Install && p.ProductType == Constants.ProductType.UnifiedClient);
                upgradeCode = new Guid("40169EFA-3A37-4E78-ABCC-7C84027B7F76"); // UHS 85 upgrade code
                pkgToSetAsLegacy = true;
            }

            foreach (Product product in availProducts)
            {
                if (product.InstallState == InstallState.Install)
                {
                    // The break leaves only the package loop. A later product with a matching
                    // package replaces both uhsinstalledProd and compPackage, so the last match
                    // wins.
                    foreach (IProductComponentBase pkg in product.ProductComponents)
                    {
                        ProductComponentPackage package = pkg as ProductComponentPackage;
                        if (package != null && package.GetEntity().UpgradeCode == upgradeCode)
                        {
                            // found our target legacy package
                            uhsinstalledProd = product;
                            compPackage = package;
                            break;
                        }
                    }
                    // In the UHS mode every installed UHS product is queued, whether or not a
                    // package matched. In the legacy mode scanned products are UnifiedClient, so
                    // this never fires.
                    if (product.ProductType == Constants.ProductType.UnifiedHelpSystem && !SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.ContainsKey(product.ProductInstallGuid))
                    {
                        SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Add(product.ProductInstallGuid, product);
                    }
                }
            }

            // Only the legacy mode with a found package builds the wrapper. uhsinstalledProd is
            // replaced, so the client product itself is not queued. The wrapper gets fresh random
            // GUIDs on each call, so each call adds a new entry.
            if (pkgToSetAsLegacy && compPackage != null)
            {
                //fake the installed package here so that removal becomes easier.
                uhsinstalledProd = new Product(Guid.NewGuid(), Guid.NewGuid(), null);
                uhsinstalledProd.SetProperty("Name", new LocalizedString("Unified Help System"));
                uhsinstalledProd.InstallState = InstallState.Install;
                uhsinstalledProd.Configured = true;
                uhsinstalledProd.PLArchitecture = compPackage.GetEntity().PLArchitecture;
                // The wrapper package copies the found package's definition name, version parts,
                // package code, file name, architecture, upgrade code and product code.
                ProductComponentNonPlPackage uhsPkg = new ProductComponentNonPlPackage(
                    compPackage.GetEntity().DefinitionName,
                    compPackage.GetEntity().VersionMajor,
                    compPackage.GetEntity().VersionMinor,
                    compPackage.GetEntity().VersionBuild,
                    Guid.NewGuid())
                {
                    ComponentPackage = new Package(compPackage.GetEntity().DefinitionName,
                    compPackage.GetEntity().VersionMajor,
                    compPackage.GetEntity().VersionMinor,
                    compPackage.GetEntity().VersionBuild, compPackage.GetEntity().PackageCode, null)
                    {
                        FileName = compPackage.GetEntity().FileName,
                        PLArchitecture = compPackage.GetEntity().PLArchitecture,
                        UpgradeCode = compPackage.GetEntity().UpgradeCode
                    }
                };
                // The upgrade and product codes are set again on the wrapper's entity after
                // construction.
                uhsPkg.GetEntity().UpgradeCode = compPackage.GetEntity().UpgradeCode;
                uhsPkg.GetEntity().ProductCode = compPackage.GetEntity().ProductCode;
                uhsinstalledProd.ProductComponents.Add(uhsPkg);
            }

            if (uhsinstalledProd != null && !SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.ContainsKey(uhsinstalledProd.ProductInstallGuid))
            {
                SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Add(uhsinstalledProd.ProductInstallGuid, uhsinstalledProd);
            }
        }

        #region Control events
        /// <summary>
        /// Steps run in a set order, and each step can stop the click: form check, non-empty
        /// install selection, offline-docs choice, database settings check, recording the upgrade
        /// platform, the migration flag, the compatibility check, the confirmation prompt, port
        /// saving, and finally navigation. Any early return leaves the page open.
        /// </summary>
        private async void winButtonConfirmInstall_Click(object sender, EventArgs e)
        {
            if (!this.validateFormComplete())
                return;

            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count == 0)
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.Product_Selection_Required, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning));
                return;
            }
            // Threshold for the offline-docs choice. The unchecked branch tests strictly above it;
            // the checked branch tests at or above it.
            Version uHS863Version = new Version(8, 6, 2000, 0);
            // Captured before SetUHSForUninstall can add entries. With no entries before and one
            // added there, this stays false, and the click takes the no-uninstall prompt path.
            bool showUninstallWarning = SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Any();

            // When the checkbox is hidden, offline docs are left out of the decision entirely.
            if (winCheckBoxDeleteOfflineDocs.Visible)
            {
                var latestSelectedInstallVersion = Utils.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, false);
                // Unchecked, above the threshold: Yes carries on, No queues UHS for uninstall, and
                // Cancel stops. Unchecked, at or below it: the offline-docs product is added to
                // the install selection if one is found. Checked: UHS is queued at or above the
                // threshold, and nothing happens below it. At exactly 8.6.2000.0, unchecked adds
                // the product and checked queues UHS.
                if (!winCheckBoxDeleteOfflineDocs.Checked)
                {
                    if (latestSelectedInstallVersion > uHS863Version)
                    {
                        var result = SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(CultureInfo.CurrentCulture, UIStrings.WarnOfflineHelpNotSupported), SimSkin.Current.AppName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question));
                        if (DialogResult.No == result)
                        {
                            SetUHSForUninstall();
                        }
                        else if (result == DialogResult.Cancel)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // The match is on ProductGuid against
                        // UHSProductRemover.AlternateProducGuid, taking the first match among
                        // products that pass every filter for the current selection.
                        var offline_doc_product = ProductFilter.CreateFilterForInstallSelection(SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values, SimWizardContext.Current.InstallManager.ComponentsToInstall).AfterAllFilters.Values.FirstOrDefault(x => x.ProductGuid == UHSProductRemover.AlternateProducGuid);
                        if (offline_doc_product != null)
                        {
                            SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(offline_doc_product);
                        }
                    }
                }
                else
                {
                    if (latestSelectedInstallVersion >= uHS863Version)
                    {
                        SetUHSForUninstall();
                    }
                }
            }

            // The error starts as kFailed, so a thrown or cancelled check keeps it there and the
            // click stops at the test after the dialog.
            DBSettingsManagerErrors error = DBSettingsManagerErrors.kFailed;
            SettingsToValidate settings = new SettingsToValidate();
            // Marks the settings check as an upgrade on the same machine.
            settings._forOnBoxUpgrade = true;

            using (BusyDialog bd = Alvovio.Installation.WPF.BusyDialog.Get(UIStrings.Verifying_Upgrade_Env, Alvovio.Installation.WPF.BusyDialogType.Default))
            {
                // The dialog offers a cancel button. Cancellation and other exceptions are logged
                // here and leave error at kFailed.
                await bd.Execute(() =>
                {
                    try
                    {
                        // Settings are loaded fresh from NsConfigureParameters and set to use the
                        // existing configuration before DBSettingsManager checks them.
                        settings._errorProcessor = DBSettingsViewModel.ShowErrorMessage;
                        settings._nsParams = NsConfigureParameters.Load();
                        settings._nsParams.UseExisting = true;
                        DBSettingsManager settingsManager = new DBSettingsManager();
                        settingsManager.Initialize(DBSettingsViewModelType.Install);
                        error = settingsManager.VerifySettings(settings);
                    }
                    catch (OperationCanceledException)
                    {
                        LogActivity.ReportVerbose("Verification was cancelled by user.");
                    }
                    catch (Exception ex)
                    {
                        LogActivity.ReportException("Settings verification failed.", ex);
                    }

                }, null, Alvovio.Installation.WPF.BusyDialogType.WithCancelButton);
            }
            // Any result other than kNoErrors stops the click.
            if (error != DBSettingsManagerErrors.kNoErrors)
                return;

            // The drop-down text must be a map key and the GUID must be in the global
            // ProductListing; either lookup throws otherwise.
            var selectedPlaftormitem = SimApplicationContext.Current.ProductListingManager.ProductListing.Products[dicPlatformReleaseName[(dropDownFilter.SelectedItemText)]];
            // Records the chosen platform's install GUID string and its NameAndVersion for later
            // wizard steps.
            SimWizardContext.Current.InstallManager.UPgradePlatformGuid = new ProductInstallGuid(selectedPlaftormitem.ProductInstallGuid.ToString(), selectedPlaftormitem.NameAndVersion);
            // Check for migration components first
            foreach (var prod in SimWizardContext.Current.InstallManager.ComponentsToInstall)
            {
                // The first MigrationWizard product in the selection turns the optional install on
                // and saves the settings. Later ones are not looked at.
                if (prod.ProductType == Constants.ProductType.MigrationWizard)
                {
                    SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallMigrationWizard = true;
                    SimWizardContext.Current.InstallManager.OptionalInstallsSettings.Save();
                    break;
                }
            }

            // Ask the dependency manager to review the chain anyway
            if (dependencies.CheckCompatibilityOfSelectedWithInstalledProducts())
            {
                // Reached only when the compatibility check passes; otherwise the click ends
                // without navigating. The check uses the chosen platform's Version string.
                bool PCAupgradeSupported = IsPCAUpgradeSupported(selectedPlaftormitem.Version, SimWizardContext.Current.InstallManager.ComponentsToInstall);
                // The two "\r\n" arguments fill the line breaks inside the warning text.
                string PCAnotSupportedmsg = string.Format(UIStrings.PCANotSupportedWarning, "\r\n", "\r\n");
                string message;
                // There are three prompt paths: exactly one queued uninstall (singular text), more
                // than one (plural text), and none at the time of capture. In the first two, No
                // leaves the page open. In the third, a prompt appears only when the PCA upgrade
                // is not supported.
                if (showUninstallWarning && SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count == 1)
                { 
                    // Format arguments are the chosen drop-down label and the current uninstall
                    // count.
                    message = string.Format(UIStrings.Uninstall_IncompatibleProduct_Confirmation, dropDownFilter.SelectedItemText, SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count);
                    if (!PCAupgradeSupported)
                    {
                        // The unsupported notice is added after a blank line.
                        message = string.Format("{0}\r\n\r\n{1}", message, PCAnotSupportedmsg);
                    }
                    if (DialogResult.Yes == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(CultureInfo.CurrentCulture, message), SimSkin.Current.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
                    {
                        // The port is saved only when the field is visible and was validated.
                        // A port that is already in use keeps the page open.
                        if (winTextUHSPort.Visible)
                        {
                            if (IsValidUHSPort())
                            {
                                SimRegistry.SetUHSPort("Port", this.winTextUHSPort.TextBoxArea.Text);
                            }
                            else
                            {
                                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.UHSPortInUse, this.winTextUHSPort.TextBoxArea.Text), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation));
                                return;
                            }
                        }
                        // Navigation happens only after a Yes answer and, when the port field is
                        // shown, a port that is free.
                        NavigateWizard(WizardStepEventArgs.Next);
                    }
                    
                }
                else if (showUninstallWarning && SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count > 1)
                {
                    // Same flow as the single-entry path, but with the plural confirmation text.
                    message = string.Format(UIStrings.Uninstall_IncompatibleProducts_Confirmation, dropDownFilter.SelectedItemText, SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count);
                    if (!PCAupgradeSupported)
                    {
                        message = string.Format("{0}\r\n\r\n{1}", message, PCAnotSupportedmsg);
                    }
                    if (DialogResult.Yes == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(CultureInfo.CurrentCulture, message), SimSkin.Current.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
                    {
                        // The port is checked only after the user confirms, so answering No never
                        // touches the saved port.
                        if (winTextUHSPort.Visible)
                        {
                            if (IsValidUHSPort())
                            {
                                SimRegistry.SetUHSPort("Port", this.winTextUHSPort.TextBoxArea.Text);
                            }
                            else
                            {
                                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.UHSPortInUse, this.winTextUHSPort.TextBoxArea.Text), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation));
                                return;
                            }
                        }
                        NavigateWizard(WizardStepEventArgs.Next);
                    }
                }
                else
                {
                    // With no uninstall prompt, a question appears only for the PCA notice; a
                    // supported upgrade goes straight to the port check.
                    if (!PCAupgradeSupported)
                    {
                        message = string.Format(UIStrings.UpgradeWarningQuestion, dropDownFilter.SelectedItemText);
                        message = string.Format("{0}\r\n\r\n{1}", message, PCAnotSupportedmsg);
                        if (DialogResult.Yes == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(CultureInfo.CurrentCulture, message), SimSkin.Current.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question)))
                        {
                            if (winTextUHSPort.Visible)
                            {
                                if (IsValidUHSPort())
                                {
                                    SimRegistry.SetUHSPort("Port", this.winTextUHSPort.TextBoxArea.Text);
                                }
                                else
                                {
                                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.UHSPortInUse, this.winTextUHSPort.TextBoxArea.Text), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation));
                                    return;
                                }
                            }
                            NavigateWizard(WizardStepEventArgs.Next);
                        }
                    }
                    else
                    {
                        // No prompt on this path: port check and save, then navigation.
                        if (winTextUHSPort.Visible)
                        {
                            if (IsValidUHSPort())
                            {
                                SimRegistry.SetUHSPort("Port", this.winTextUHSPort.TextBoxArea.Text);
                            }
                            else
                            {
                                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.UHSPortInUse, this.winTextUHSPort.TextBoxArea.Text), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation));
                                return;
                            }
                        }
                        NavigateWizard(WizardStepEventArgs.Next);
                    }
                }
            }
        }

        /// <summary>
        /// Text that fails to parse is logged and the default 8080 is checked instead. For example
        /// "abc", or "99999999999", which overflows Int32, both check whether 8080 is free.
        /// </summary>
        private bool IsValidUHSPort()
        {
            int port = 8080;
            try
            {
                port = Int32.Parse(this.winTextUHSPort.TextBoxArea.Text);
            }
            catch (Exception ex)
            {
                LogActivity.ReportWarning("Excpetion while getting UHS port, ex:" + ex);
            }
            return Utils.IsUHSPortAvailable(port);
        }

        /// <summary>
        /// If the Cancel button carries DialogResult.Cancel, both it and the parent form are reset
        /// to None so the form does not close by itself. Cancelling then goes through
        /// NavigateWizard.
        /// </summary>
        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            if (this.winButtonCancel.DialogResult == DialogResult.Cancel)
            {
                this.winButtonCancel.DialogResult = DialogResult.None;
                this.ParentForm.DialogResult = DialogResult.None;
            }


            NavigateWizard(WizardStepEventArgs.Cancel);
        }
        #endregion

        /// <summary>
        /// Checks for version conditions for pcAnywhere upgrade.
        /// 
        /// Currenly due to limitation in the ISMSIL (Composite Package Builder) feature,
        /// the pcAnywhere upgrade must be happen after 7.6 upgrade. However if a customer
        /// upgrades to 7.6 but did not upgrade pcAnywhere then subsequently upgrades to 8.0,
        /// there is no support for upgrading pcAnywhere to 8.0.
        /// 
        /// Checks if pcAnywhere product is in solution and platform version is 7.6.
        /// </summary>
        /// <param name="platformVersion">The platform version</param>
        /// <param name="selectedProducts">The products selected for installation</param>
        /// <returns></returns>
        private static bool IsPCAUpgradeSupported(string platformVersion, IEnumerable<Product> selectedProducts)
        {
            // Returns false only when the version string is not empty, the selection is not null,
            // and a selected product's lower-cased install GUID equals the literal below while the
            // platform is 7.6.0 or later. For "8.0", 7.6.0 compared with 8.0 gives -1, which is at
            // most zero, so false is returned; "7.5" gives true.
            LogActivity.ReportInfo("Verifying PC anywhere upgrade is supported with current Platform");
            
            Version selectedPlatformVersion;
            // Fixed lower bound; a selected platform at or above it counts as unsupported.
            Version notSupportedSMPVersion = new Version("7.6.0");


            if (!String.IsNullOrEmpty(platformVersion) && selectedProducts != null)
            {
                // The Version constructor throws for a string that is not a dotted number, and
                // this method does not catch that.
                selectedPlatformVersion = new Version(platformVersion);

                if (selectedProducts.Any(product =>
                {
                    if (product != null)
                    {
                        // try to compare product guids
                        if ("f6340781-5ce0-42c6-86d9-08dd235eb1e4".Equals(product.ProductInstallGuid.ToString().ToLower()))
                        {
                            // return version comparison result
                            return notSupportedSMPVersion.CompareTo(selectedPlatformVersion) <= 0;
                        }
                    }
                    // Null products and every other GUID count as no match.
                    return false;
                }))
                {
                    // A match logs this warning and reports the upgrade as unsupported.
                    LogActivity.ReportWarning("Starting with IT Management Suite 7.6, pcAnywhere Solution is not supported");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A new ToolTip is created on every hover and attached to the label that raised the event.
        /// </summary>
        private void lblUHS_MouseHover(object sender, EventArgs e)
        {
            var toolTip = new System.Windows.Forms.ToolTip();
            toolTip.SetToolTip((Label)sender, UIStrings.UHSTooltip);
        }
     
            
    }

}
