/*
 * Shows a wizard page where the user turns three optional groups (documentation, language support
 * and migration) on or off, with different setting keys when building a package than when
 * installing. The constructor builds an OptionalInstallsSelector over a mode-specific filtered
 * product set and listens for changes to the components-to-install collection. InitializeView
 * rebuilds the option rows from OptionalInstallsSettings and fills the list only while
 * _viewPopulated is false. Ticking a row writes the matching settings flag, and SelectItems then
 * pushes those flags into the selector so it reselects products. Next warns about unavailable
 * products before saving the settings and moving on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Alvovio.Installation.Context;
using Alvovio.Installation.UI;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.UI
{
    public partial class InstallOptionsView : BaseView, IView
    {
        /// <summary>
        /// One row of the options list: Key picks the settings flag in featureitem_CheckChanged,
        /// ProductType is the query passed to OptionalProductsAvailable, and Selected is the row's
        /// starting check state.
        /// </summary>
        class InstallOptionsViewItem
        {
            public InstallOptionsViewItem( string key, string name, string description, ProductType type, bool selected )
            {
                ProductType = type;
                Key = key;
                Name = name;
                Description = description;
                Selected = selected;
            }

            public string Name;
            public string Description;
            public bool Selected;
            /// <summary>
            /// Must equal one of the six keys in the featureitem_CheckChanged switch, or ticking
            /// the row changes no setting.
            /// </summary>
            public string Key;
            public ProductType ProductType;
        }
        
        public InstallOptionsView()
        {
            InitializeComponent();

            // Any change to the components collection marks the list stale and re-evaluates
            // whether Next is enabled; see ComponentsToInstall_CollectionChanged.
            SimWizardContext.Current.InstallManager.ComponentsToInstall.CollectionChanged += new EventHandler(ComponentsToInstall_CollectionChanged);

            featureListView.SelectedItemColor = SimSkin.Current.SelectedProductColor;
            // A single column spanning the full width, sorted by the item's Name through
            // ItemComparer.
            featureListView.ListColumns.Add(new ListColumn(UIStrings.Name, UIStrings.TooltipFeature, new ListColumnStyle(SizeType.Percent, 100.0f), new ItemComparer( "Name" )));


            // Package creation draws on products filtered for a package build and ignores what is
            // already installed, while every other mode filters against the installed products and
            // tells the selector to take them into account.
            if (SimWizardContext.Current.CurrentWizardMode == WizardMode.CreatePackage)
            {
                optionalInstallsSelector = new OptionalInstallsSelector(
                    ProductFilter.CreateFilterForPackageBuildSelection(SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values).Unfiltered.Values,
                    SimWizardContext.Current.InstallManager.ComponentsToInstall);
                optionalInstallsSelector.ConsiderInstalledProducts = false; 
           }
           else
           {
                optionalInstallsSelector = new OptionalInstallsSelector(
                    ProductFilter.CreateFilterForInstallSelection(SimApplicationContext.Current.ProductListingManager.ProductListing.Products.Values, SimApplicationContext.Current.ProductListingManager.InstalledProducts).Unfiltered.Values,
                    SimWizardContext.Current.InstallManager.ComponentsToInstall);
                optionalInstallsSelector.ConsiderInstalledProducts = true;
           }

           // Back visibility is decided once, at construction, not on each InitializeView.
           if( SimWizardContext.Current.WizardManager.CurrentStep == 1 )
               winButtonBack.Visible = false;
        }

        public override string PageTitle
        {
            get
            {
                return UIStrings.Optional_Installs;
            }
        }

        /// <summary>
        /// Package creation gets the "include" help text; every other mode falls through to the
        /// install help.
        /// </summary>
        public override string HelpText
        {
            get
            {
                if (SimWizardContext.Current.CurrentWizardMode == WizardMode.CreatePackage)
                {
                    return UIStrings.Optional_Installs_Include_Help;
                }
                
                return UIStrings.Optional_Installs_Help;
            }
        }

        /// <summary>
        /// Clearing the flag makes the next InitializeView rebuild the rows; Next is enabled only
        /// while at least one component is queued, so a count of 0 disables it.
        /// </summary>
        private void ComponentsToInstall_CollectionChanged(object sender, EventArgs e)
        {
            this._viewPopulated = false;

            if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0)
            {
                winButtonNext.Enabled = true;
            }
            else
            {
                winButtonNext.Enabled = false;
            }

        }

        /// <summary>
        /// Wires Enter to Next and Escape to Cancel on the host form, rebuilds _options from the
        /// current settings and populates the list only if it has been marked stale.
        /// </summary>
        public override void InitializeView()
        {
            this.ParentForm.AcceptButton = this.winButtonNext;
            this.ParentForm.CancelButton = this.winButtonCancel;

            // populate the list of possible options

            this._options = new List<InstallOptionsViewItem>();

            // CreatePackage uses the Include* keys and flags; Install, InstallOptions and any
            // other mode use the Install* keys and flags.
            switch (SimWizardContext.Current.CurrentWizardMode)
            {
                case WizardMode.CreatePackage:
                    _options.Add(new InstallOptionsViewItem("IncludeDocumentationPacks", UIStrings.Include_Documentation, string.Format(UIStrings.Include_Documentation_Help, SimSkin.Current.ConsoleName), ProductType.Doc, SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeDocumentationPacks));
                    _options.Add(new InstallOptionsViewItem("IncludeLanguagePacks", UIStrings.Include_Language_Support, string.Format(UIStrings.Include_Language_Support_Help, SimSkin.Current.ConsoleName), ProductType.Localization, SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeLanguagePacks));
                    _options.Add(new InstallOptionsViewItem("IncludeMigrationWizard", string.Format(UIStrings.Include_Migration, SimSkin.Current.AppServerName), string.Format(UIStrings.Include_Migration_Wizard_Help, SimSkin.Current.AppServer6xShortName, SimSkin.Current.AppServer7xShortName), ProductType.Migration, SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeMigrationWizard));
                    break;
                case WizardMode.Install:
                case WizardMode.InstallOptions:
                default:
                    _options.Add(new InstallOptionsViewItem("InstallDocumentationPacks", UIStrings.Install_Documentation, UIStrings.Install_Documentation_Help, ProductType.Doc, SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallDocumentationPacks));
                    _options.Add(new InstallOptionsViewItem("InstallLanguagePacks", UIStrings.Install_Language_Support, string.Format(UIStrings.Install_Language_Support_Help, SimSkin.Current.ConsoleName), ProductType.Localization, SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallLanguagePacks));
                    _options.Add(new InstallOptionsViewItem("InstallMigrationWizard", string.Format(UIStrings.Install_Migration, SimSkin.Current.AppServerName), UIStrings.Install_Migration_Wizard_Help, ProductType.Migration, SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallMigrationWizard));
                    break;
            }

            // _options is rebuilt on every call, but the rows are regenerated only when the flag
            // is false: initially, after a collection change, or after Back.
            if (!this._viewPopulated)
            {
                this.PopulateView();
                this._viewPopulated = true;
            }

            base.InitializeView();
        }

        /// <summary>
        /// Marshals onto the UI thread with Invoke when needed, then builds one expandable row per
        /// option, decides availability and warning text for each, and either shows the list or
        /// swaps in a "nothing available" label.
        /// </summary>
        private void PopulateView()
        {
            // check if the code is being invoked on a non-UI thread
            if (this.InvokeRequired)
            {
                // if it is, call for the method to be invoked on the UI thread
                this.Invoke(new MethodInvoker(this.PopulateView));
            }
            else
            {
                Alvovio.Installation.UI.Controls.ListView list = featureListView;
                // Clearing first keeps rows from stacking up across repeated populations.
                list.ClearItems();
                
                bool showList = false;

                List<IListViewItem> itemsToAdd = new List<IListViewItem>();

                foreach (InstallOptionsViewItem productInPack in _options)
                {
                    ExpandableListViewItem listItem = new ExpandableListViewItem();
                    listItem.CheckChanged += new EventHandler(featureitem_CheckChanged);
                    listItem.Item = productInPack;
                    listItem.ShowUpdateLink = false;
                    listItem.ShowCheckBox = true;
                    listItem.CheckBoxSelectChecked = productInPack.Selected;
                    listItem.ItemColumn1Text = productInPack.Name; //name
                    listItem.ItemColumn3Text = "";
                    listItem.ItemDescriptionText = productInPack.Description; //desc
                    listItem.HideButtons = true;

                    // The selector's mode flag is refreshed before each availability query.
                    optionalInstallsSelector.IsCreatePackageWizard = SimWizardContext.Current.CurrentWizardMode == WizardMode.CreatePackage;
                    OptionalInstallsSelector.AvailabilityStatus status = optionalInstallsSelector.OptionalProductsAvailable( productInPack.ProductType );
                    
                    // Any status other than Applicable shows the warning and, below, disables the
                    // row; for Applicable rows the warning text is still set but not displayed.
                    listItem.ShowWarning = (status != OptionalInstallsSelector.AvailabilityStatus.Applicable);
                    listItem.WarningIconType = WarningIconType.Warning;

                    listItem.WarningTitleText = UIStrings.Feature_Not_Available;

                    // A NotApplicable row gets a mode-specific reason; every other non-Applicable
                    // status gets the generic unavailable text.
                    if( status == OptionalInstallsSelector.AvailabilityStatus.NotApplicable )
                    {
                        if (SimWizardContext.Current.CurrentWizardMode == WizardMode.CreatePackage)
                        {
                            listItem.WarningText =
                                "- " + UIStrings.Feature_Not_Available_No_Selected;
                        }
                        else if (SimWizardContext.Current.CurrentWizardMode == WizardMode.InstallOptions)
                        {
                            listItem.WarningText =
                                "- " + UIStrings.Feature_Not_Available_No_Installed_Or_Already_Installed;
                        }
                        else
                        {
                            listItem.WarningText =
                                "- " + UIStrings.Feature_Not_Available_No_SelectedInstalled_Or_Already_Installed;
                        }
                    }
                    else
                        listItem.WarningText = "- " + UIStrings.Product_Unavailable;

                    listItem.ItemEnabled = !listItem.ShowWarning;

                    // NotApplicable forces the box clear; Applicable restores the saved choice;
                    // any other status keeps the value assigned when the row was created.
                    if ( status == OptionalInstallsSelector.AvailabilityStatus.NotApplicable )
                    {
                        listItem.CheckBoxSelectChecked = false;
                    }
                    else if (status == OptionalInstallsSelector.AvailabilityStatus.Applicable)
                    {
                        listItem.CheckBoxSelectChecked = productInPack.Selected;
                    }
                    itemsToAdd.Add(listItem);
                    // Becomes true as soon as one row is anything but NotApplicable, e.g. statuses
                    // NotApplicable, NotApplicable, Applicable set it on the third row; three
                    // NotApplicable rows leave it false and hide the list.
                    if (!showList)
                        showList = (status != OptionalInstallsSelector.AvailabilityStatus.NotApplicable );
                }
                
                if (showList)
                {
                    // Rows are added in one batch, then the list is redrawn and its first row
                    // selected before the selector is synced with the current flags.
                    list.ItemsAddRange(itemsToAdd);

                    list.Refresh();
                    
                    list.SelectFirstItem();

                    winButtonNext.Enabled = SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0;
                    
                    SelectItems();

                    labelAvailableFeatures.Visible = true;
                    list.Visible = true;
                    winButtonNext.Visible = true;
               }
                else
                {
                    // Fallback when no option applies: a label fills the panel in place of the
                    // hidden list.
                    Label emptyLabel = new Label();
                    emptyLabel.Dock = DockStyle.Fill;
                    emptyLabel.Text = UIStrings.No_Optional_Installs_Available;

                    panel1.Controls.Add(emptyLabel);

                    labelAvailableFeatures.Visible = false;
                    list.Visible = false;
                    // With nothing queued there is nothing to continue to, so Next is hidden and
                    // Cancel becomes Close, which winButtonCancel_Click recognises by its text.
                    if( SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0 )
                        winButtonNext.Visible = true;
                    else if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count == 0)
                    {
                        winButtonNext.Visible = false;
                        winButtonCancel.Text = UIStrings.Close;
                    }
                }
               
            }
        }

        /// <summary>
        /// Copies the toggled row's check state into the settings flag named by its Key, then
        /// resyncs the selector; rows carrying anything other than an InstallOptionsViewItem are
        /// ignored.
        /// </summary>
        private void featureitem_CheckChanged(object sender, EventArgs e)
        {
            if (sender is ExpandableListViewItem)
            {
                ExpandableListViewItem tag = (ExpandableListViewItem)sender;

                if (tag.Item is InstallOptionsViewItem)
                {
                    switch( ((InstallOptionsViewItem)tag.Item).Key )
                    {
                        case "InstallDocumentationPacks" :
                            SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallDocumentationPacks =
                                tag.CheckBoxSelectChecked;
                            break;
                        case "InstallLanguagePacks":
                            SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallLanguagePacks =
                                tag.CheckBoxSelectChecked;
                            break;
                        case "InstallMigrationWizard":
                            SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallMigrationWizard =
                                tag.CheckBoxSelectChecked;
                            break;
                        case "IncludeDocumentationPacks" :
                            SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeDocumentationPacks =
                                tag.CheckBoxSelectChecked;
                            break;
                        case "IncludeLanguagePacks":
                            SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeLanguagePacks =
                                tag.CheckBoxSelectChecked;
                            break;
                        case "IncludeMigrationWizard":
                            SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeMigrationWizard =
                                tag.CheckBoxSelectChecked;
                            break;
                    }

                    // Runs for every row toggle, including an unknown key, so the selector always
                    // reflects the current flags.
                    SelectItems();
					
					// If all the components to install are removed, or if we are in option wizard mode and we deselect the only
					// optional install(for which the Next button only becomes enabled), we must disable the Next button.
					if(SimWizardContext.Current.CurrentWizardMode == WizardMode.InstallOptions)
					{
						if(SimWizardContext.Current.InstallManager.ComponentsToInstall.Count == 0)
						{
							winButtonNext.Enabled = false;
						}		
					}
                }
            }
        }

        /// <summary>
        /// Loads the selector's three group flags from the Include* settings in CreatePackage mode
        /// and from the Install* settings in every other mode, then clears its optional products
        /// and reselects the applicable ones.
        /// </summary>
        private void SelectItems()
        {
            switch (SimWizardContext.Current.CurrentWizardMode)
            {
                case WizardMode.Install:
                    optionalInstallsSelector.SelectLanguagePacks = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallLanguagePacks;
                    optionalInstallsSelector.SelectDocumentationPacks = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallDocumentationPacks;
                    optionalInstallsSelector.SelectMigrationWizard = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallMigrationWizard;
                    break;
                case WizardMode.CreatePackage:
                    optionalInstallsSelector.SelectLanguagePacks = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeLanguagePacks;
                    optionalInstallsSelector.SelectDocumentationPacks = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeDocumentationPacks;
                    optionalInstallsSelector.SelectMigrationWizard = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.IncludeMigrationWizard;
                    break;
                default:
                    optionalInstallsSelector.SelectLanguagePacks = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallLanguagePacks;
                    optionalInstallsSelector.SelectDocumentationPacks = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallDocumentationPacks;
                    optionalInstallsSelector.SelectMigrationWizard = SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallMigrationWizard;
                    break;
            }

            // Clearing before reselecting lets a group that was just turned off drop its products
            // instead of keeping the earlier selection.
            optionalInstallsSelector.ClearOptionalProducts();
            optionalInstallsSelector.IsCreatePackageWizard = SimWizardContext.Current.CurrentWizardMode == WizardMode.CreatePackage;
            optionalInstallsSelector.SelectApplicableOptionalProducts();
        }

        /// <summary>
        /// Lists the given products one NameAndVersion per line in a warning dialog whose retry
        /// button is relabelled as continue and returns OK; returns false only when the dialog
        /// result is Cancel, so any other result lets the caller proceed.
        /// </summary>
        private bool PromptUserAboutUnavailableProducts(List<Product> products)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Product p in products)
            {
                sb.Append(p.NameAndVersion);
                sb.Append(Environment.NewLine);
            }
            RetryContinueCancelDialogBox dlg = new RetryContinueCancelDialogBox();
            dlg.StartPosition = FormStartPosition.CenterParent;

            if (SimWizardContext.Current.CurrentWizardMode == WizardMode.CreatePackage)
            {
                dlg.RetryButtonText = UIStrings.ContinueWithCreatePackage;
            }
            else
            {
                dlg.RetryButtonText = UIStrings.ContinueWithInstallation;
            }

            // The continue button is hidden, leaving the relabelled retry button and Cancel as the
            // visible choices.
            dlg.RetryButtonResult = DialogResult.OK;
            dlg.HideContinueButton = true;

            // The format receives a line break as argument 0 and the product list as argument 1.
            dlg.InformationText = string.Format( UIStrings.OptionalInstallsUnavailable, Environment.NewLine, sb.ToString());
            dlg.Icon = RetryContinueCancelDialogBox.DialogBoxIcon.Warning;
            if (DialogResult.Cancel == dlg.ShowDialog(this.ParentForm))
                return false;
            return true;
        }

        #region events

        /// <summary>
        /// Drops the selector's optional products and marks the list stale so that returning to
        /// this page repopulates it.
        /// </summary>
        private void winButtonBack_Click(object sender, EventArgs e)
        {
            optionalInstallsSelector.ClearOptionalProducts();

            this._viewPopulated = false;
            this.NavigateWizard(WizardStepEventArgs.Back);
        }

        /// <summary>
        /// If unavailable products exist and the user cancels the warning, the page stays open and
        /// settings are not saved; otherwise settings are saved before moving to the next step.
        /// </summary>
        private void winButtonNext_Click(object sender, EventArgs e)
        {
            if (optionalInstallsSelector.UnavailableProducts.Count > 0)
            {
                if (!PromptUserAboutUnavailableProducts(optionalInstallsSelector.UnavailableProducts))
                    return;
            }
            SimWizardContext.Current.InstallManager.OptionalInstallsSettings.Save();
            this.NavigateWizard(WizardStepEventArgs.Next);
        }

        /// <summary>
        /// A button reading Close (set when nothing is available) navigates Close; otherwise Cancel
        /// navigates Cancel.
        /// </summary>
        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            if (this.winButtonCancel.Text == UIStrings.Close)
            {
                // Resetting both dialog results to None stops the modal host form from closing by
                // itself, leaving the wizard to handle the navigation.
                this.winButtonCancel.DialogResult = DialogResult.None;
                this.ParentForm.DialogResult = DialogResult.None;
                this.NavigateWizard(WizardStepEventArgs.Close);
            }
            else
            {
                if (this.winButtonCancel.DialogResult == DialogResult.Cancel)
                {
                    this.winButtonCancel.DialogResult = DialogResult.None;
                    this.ParentForm.DialogResult = DialogResult.None;
                }

                this.NavigateWizard(WizardStepEventArgs.Cancel);
            }
        }

        #endregion

        /// <summary>
        /// Created in the constructor for the view's lifetime and shared by population, check
        /// handling and the navigation buttons.
        /// </summary>
        private OptionalInstallsSelector optionalInstallsSelector;
        /// <summary>
        /// False means the rows must be rebuilt on the next InitializeView; PopulateView's caller
        /// sets it true afterwards.
        /// </summary>
        private bool _viewPopulated = false;
        /// <summary>
        /// Rebuilt on each InitializeView from OptionalInstallsSettings, and read by PopulateView.
        /// </summary>
        private List<InstallOptionsViewItem> _options;
    }
}
