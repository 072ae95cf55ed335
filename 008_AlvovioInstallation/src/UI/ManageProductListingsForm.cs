/*
 * A dialog for choosing, adding, editing and removing product listings kept in
 * SimRegistry.SimProductListings, with the chosen key stored in the Current setting and the one
 * before it in Previous. Every action writes to the registry at once. The constructor snapshots
 * the listings and Current, and on close without an OK result, FormClosed rebuilds the registry
 * from that snapshot. PopulateView rebuilds the list from the registry after each change, wiring
 * per-item Edit, Remove and checkbox handlers. The OK click only confirms a checked item and flags
 * whether the listing source differs from the one the ProductListingManager is using.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.UI.Controls;

namespace Alvovio.Installation.UI
{
    /// <summary>
    /// Modal prompt that callers can open and read back through IPromptDialog.
    /// </summary>
    public class ManageProductListingsForm : SkinnedFormBase, IPromptDialog
    {
        /// <summary>
        /// Set by the OK click only when the confirmed listing's source differs, ignoring case,
        /// from the manager's current listing, or the manager has none.
        /// </summary>
        public bool ProductListingChanged { get; set; }

        /// <summary>
        /// Copy of the registry entries taken when the form is built, used by FormClosed to restore
        /// listings on a non-OK close.
        /// </summary>
        private List<System.Collections.DictionaryEntry> m_initialProductListing = new List<System.Collections.DictionaryEntry>();
        /// <summary>
        /// Value of the Current setting when the form was built, written back on a non-OK close.
        /// </summary>
        private int m_initialDefaultPL = 0;
        /// <summary>
        /// Accumulator for GetShortPath, which appends to it across recursive calls; PopulateView
        /// resets it before each use.
        /// </summary>
        private String modifiedShortPath;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button winButtonOK;
        private System.Windows.Forms.Button winButtonCancel;
        private System.Windows.Forms.Button winButtonNew;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private Alvovio.Installation.UI.Controls.ListView productListingListView;

        /// <summary>
        /// Constructor
        /// Sets the title, prepares the Dataview
        /// </summary>
        public ManageProductListingsForm() : base(SkinnedFormBase.SkinnedFormMode.ApplyFormCaptionPageTitleAndHelpText)
        {
            InitializeComponent();

            // Hooked here so the rollback runs however the form closes, including the Cancel
            // button, Escape or the window's close box.
            FormClosed += ManageProductListingsForm_FormClosed;

            productListingListView.SelectedItemColor = SimSkin.Current.SelectedProductColor;
            // Entries with a null value are left out of the snapshot, so the rollback will not
            // write them back.
            m_initialProductListing.AddRange(SimRegistry.SimProductListings.GetAllItems().Where(p => p.Value != null));
            object current = SimRegistry.GetSimSetting(SimProductListingsSetting.Current);
            // Ensures Current exists, because later code casts it straight to int and would fail
            // on null.
            if (current != null)
            {
                m_initialDefaultPL = (int)current;
            }
            else
            {
                m_initialDefaultPL = 0;
                SimRegistry.SetSimSetting(SimProductListingsSetting.Current, m_initialDefaultPL);
            }
            PageTitle = UIStrings.Manage_Product_Listings;
            HelpText = UIStrings.Manage_Product_Listings_Help;

            Watermark = null;
            productListingListView.ListColumns.Add(new ListColumn(UIStrings.Name, UIStrings.TooltipPlName, new ListColumnStyle(System.Windows.Forms.SizeType.Percent, 100F), new ItemComparer("Name")));
            productListingListView.ListColumns.Add(new ListColumn(UIStrings.RefreshEvery, String.Format(UIStrings.TooltipRefresh, SimSkin.Current.AppName), new ListColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F), new ItemComparer("RefreshInterval")));
            // Replaces the designer's sort key "Name" with the localized column title, which the
            // list view presumably matches against its columns.
            productListingListView.CurrentSortBy = UIStrings.Name;
            productListingListView.CurrentSortOrder = System.Windows.Forms.SortOrder.Ascending;
        }
        /// <summary>
        /// Populates the view once the form is shown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            // Items are built after the form is visible rather than in the constructor.
            PopulateView();
            base.OnShown(e);
        }

        /// <summary>
        /// Represents the Message of the IPromptDialog being implemented
        /// </summary>
        public string Message
        {
            // Joins the page title and help text with one space.
            get { return PageTitle + " " + HelpText; }
        }

        /// <summary>
        /// Represents the SelectedProductListing given in the SIM Registry
        /// </summary>
        public ProductListingInfo SelectedProductListing
        {
            // Looks up the listing whose key is the Current setting; the cast and ToString assume
            // the setting is present.
            get { return (ProductListingInfo)SimRegistry.SimProductListings.GetItem(SimRegistry.GetSimSetting(SimProductListingsSetting.Current).ToString()); }
        }

        /// <summary>
        /// Method used to populate the view which will list the product listings in the form with the appropriate columns
        /// </summary>
        private void PopulateView()
        {
            // Re-posts itself to the UI thread when called from another thread, since it touches
            // controls.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(PopulateView));
                return;
            }

            // Full rebuild: old items and their handlers are dropped, and every registry entry
            // gets a fresh item.
            productListingListView.ClearItems();
            List<IListViewItem> itemList = new List<IListViewItem>();

            foreach (System.Collections.DictionaryEntry de in SimRegistry.SimProductListings.GetAllItems())
            {
                ProductListingInfo item = (ProductListingInfo)de.Value;
                // Registry keys are stored as strings or objects and converted to int, and that
                // int becomes the item's ItemId used by all handlers.
                int key = Convert.ToInt32(de.Key);
                ExpandableListViewItem listitem = new ExpandableListViewItem();
                listitem.ResizeForNoImage = true;
                listitem.ItemColumn1Width = 300;
                listitem.ItemColumn2Width = 0;
                listitem.ItemColumn3Width = 150;
                listitem.ShowCheckBox = true;
                listitem.HideButtons = false;
                listitem.Button3Visible = true;
                listitem.Button2Visible = true;
                listitem.Button1Visible = false;
                listitem.Button2Text = UIStrings.Edit;
                listitem.Button3Text = UIStrings.Remove;
                listitem.Button2Clicked += this.expandableListViewItem_Button2Clicked;
                listitem.Button3Clicked += this.expandableListViewItem_Button3Clicked;
                listitem.ItemColumn1Text = item.Name;
                // Key 0 is the default listing: it is labelled as default and its Remove button is
                // disabled.
                if (key == 0)
                {
                    listitem.ItemColumn1Text += string.Format(" {0}", UIStrings.Default);
                    listitem.Button3Enabled = false;
                }
                listitem.Item = item;
                listitem.ItemDescriptionText = string.Format("{0}{1}", Environment.NewLine, item.Source);
                // Strips the newline just prepended, and any CRLF in the source, so the
                // description starts as the source text on one line.
                listitem.ItemDescriptionText = listitem.ItemDescriptionText.Replace("\r\n", "");
                if (key != 0)
                {
                    modifiedShortPath = string.Empty;
                    // True when the text is longer than 65 characters, e.g. 100 characters gives
                    // 72 - 100 = -28, which is under 7, so the path is wrapped; the default
                    // listing is never wrapped.
                    if (72 - listitem.ItemDescriptionText.Length < 7)
                    {
                        listitem.ItemDescriptionText = GetShortPath(listitem.ItemDescriptionText);
                    }
                }
                string refreshText = UIStrings.No_Refresh;
                // Zero or negative intervals show the no-refresh text.
                if (item.RefreshInterval > 0)
                {
                    refreshText = ConvertToReadableString(item.RefreshInterval);
                }
                listitem.ItemColumn2Text = string.Empty;
                listitem.ItemColumn3Text = refreshText;
                listitem.ItemId = key;
                // Only the item whose key equals Current starts checked, and it becomes the list's
                // selected item.
                listitem.CheckBoxSelectChecked = key == (int)SimRegistry.GetSimSetting(SimProductListingsSetting.Current);
                if (listitem.CheckBoxSelectChecked)
                {
                    productListingListView.SelectedListViewItem = listitem;
                }
                // Attached after the initial check state is set, so that assignment does not reach
                // this form's handler.
                listitem.CheckChanged += this.expandableListViewItem_CheckChanged;
                itemList.Add(listitem);
            }
            productListingListView.ItemsAddRange(itemList);
            productListingListView.Refresh();
        }

        private string GetShortPath(string longSourcePath)
        {
            if (!string.IsNullOrEmpty(longSourcePath))
            {
                string shortSourcePath = string.Empty;
                string remainingSourcePath = string.Empty;
                // Text of 39 characters or fewer comes back unchanged.
                if (longSourcePath.Length > 39)
                {
                    shortSourcePath = longSourcePath.Substring(0, 39);
                    remainingSourcePath = longSourcePath.Substring(39);
                    // An empty accumulator marks the first call, which takes the wider
                    // 65-character first line.
                    if (string.IsNullOrEmpty(this.modifiedShortPath))
                    {
                        shortSourcePath = longSourcePath.Substring(0, 65);
                        remainingSourcePath = longSourcePath.Substring(65);
                        this.modifiedShortPath = shortSourcePath;
                    }
                    else
                    {
                        this.modifiedShortPath = this.modifiedShortPath + Environment.NewLine + shortSourcePath;
                    }
                    // The recursive call's return value is ignored; it extends modifiedShortPath
                    // directly, which is returned below.
                    if (remainingSourcePath.Length > 39)
                    {
                        GetShortPath(remainingSourcePath);
                    }
                    else
                    {
                        this.modifiedShortPath = this.modifiedShortPath + Environment.NewLine + remainingSourcePath;
                    }
                    return this.modifiedShortPath;
                }
                else
                {
                    return longSourcePath;
                }
            }
            return longSourcePath;
        }
        /// <summary>
        /// Returns the file's last write time, or DateTime.MinValue when no file exists at that
        /// path.
        /// </summary>
        private DateTime GetPlLastUpdate(String source)
        {
            FileInfo plFile = new FileInfo(source);
            if (plFile.Exists)
            {
                return plFile.LastWriteTime;
            }
            return DateTime.MinValue;
        }

        void expandableListViewItem_Button3Clicked(object sender, EventArgs e)
        {
            // Previous is read before any change so it can become Current if the removed listing
            // is the current one; the cast assumes the setting exists.
            int prevKey = (int)SimRegistry.GetSimSetting(SimProductListingsSetting.Previous);
            ExpandableListViewItem item = (ExpandableListViewItem)sender;
            // The default listing cannot be removed; the user only gets a warning.
            if (item.ItemId == 0)
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(String.Format(UIStrings.Default_Pl, item.ItemColumn1Text), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning));
            }
            else if (DialogResult.Yes == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.Delete_Pl_Confirmation, item.ItemColumn1Text), SimSkin.Current.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question), DialogResult.Yes))
            {
                SimRegistry.SimProductListings.DeleteItem(item.ItemId.ToString());
                // Example: with Current 3 and Previous 1, removing 3 sets Current to 1 and
                // Previous to 0.
                if (item.ItemId == (int)SimRegistry.GetSimSetting(SimProductListingsSetting.Current))
                {
                    SimRegistry.SetSimSetting(SimProductListingsSetting.Current, prevKey);
                    SimRegistry.SetSimSetting(SimProductListingsSetting.Previous,0);
                }
                // Checked after the block above, so it compares against a Previous that may
                // already be reset to 0.
                if (item.ItemId == (int)SimRegistry.GetSimSetting(SimProductListingsSetting.Previous))
                {
                    SimRegistry.SetSimSetting(SimProductListingsSetting.Previous, 0);
                }
                PopulateView();
                // When a single listing remains, RequireSIMUpdate is cleared.
                if (SimRegistry.SimProductListings.GetAllItems().Count == 1)
                {
                    SimRegistry.SetSimSetting(SimProductListingsSetting.RequireSIMUpdate, 0);
                }
            }
        }

        void expandableListViewItem_Button2Clicked(object sender, EventArgs e)
        {
            ExpandableListViewItem item = (ExpandableListViewItem)sender;
            // Prefills the editor from the stored listing, with the default listing shown
            // read-only.
            ProductListingInfo currItem = (ProductListingInfo)SimRegistry.SimProductListings.GetItem(item.ItemId.ToString());
            NewProductListingForm newPL = new NewProductListingForm();
            newPL.PageTitle = UIStrings.Edit_ProductListing;
            newPL.HelpText = UIStrings.Edit_ProductListing_Help;
            newPL.Path = currItem.Source;
            newPL.ProductListingName = currItem.Name;

            newPL.Password = currItem.Password;
            newPL.RefreshInterval = currItem.RefreshInterval;
            newPL.UserName = currItem.Username;
            newPL.ItemId = item.ItemId;
            if (item.ItemId == 0)
            {
                newPL.Editable = false;
            }
            if (DialogResult.OK == newPL.ShowDialog(this))
            {
                //Edit the RI with the new form information
                ProductListingInfo newPLInfo = GetModifications(newPL);
                // The edited listing replaces the old one under the same key, so Current and
                // Previous still point to it.
                SimRegistry.SimProductListings.SetItem(item.ItemId.ToString(), newPLInfo);
                PopulateView();
            }
        }
        /// <summary>
        /// Turns a refresh interval in minutes into display text: 60 gives the hour text, 240, 480
        /// and 720 give a count of hours (4, 8, 12), 1440 a day, 10080 a week, and any other value,
        /// e.g. 90, gives a count of minutes.
        /// </summary>
        private string ConvertToReadableString(int interval)
        {
            string returnString = string.Empty;
            switch (interval)
            {
                case 60:
                    returnString = UIStrings.Hour;
                    break;
                case 240:
                    returnString = String.Format(System.Globalization.CultureInfo.CurrentCulture, UIStrings.X_Hours, interval / 60);
                    break;
                case 480:
                    returnString = String.Format(System.Globalization.CultureInfo.CurrentCulture, UIStrings.X_Hours, interval / 60);
                    break;
                case 720:
                    returnString = String.Format(System.Globalization.CultureInfo.CurrentCulture, UIStrings.X_Hours, interval / 60);
                    break;
                case 1440:
                    returnString = UIStrings.Day;
                    break;
                case 10080:
                    returnString = UIStrings.Week;
                    break;
                default:
                    returnString = string.Format(System.Globalization.CultureInfo.CurrentCulture, UIStrings.X_Minutes, interval);
                    break;
            }
            return returnString;
        }
        void expandableListViewItem_CheckChanged(object sender, EventArgs e)
        {
            ExpandableListViewItem selectedItem = new ExpandableListViewItem();
            selectedItem = (ExpandableListViewItem)sender;
            // Read before Current is overwritten so it can be saved as Previous.
            int prevSelectedKey = (int)SimRegistry.GetSimSetting(SimProductListingsSetting.Current);
            if (selectedItem.CheckBoxSelectChecked)
            {
                foreach (ExpandableListViewItem item in productListingListView.Items)
                {
                    // Unchecks every other item so only one stays checked; an unchecked sender
                    // skips this block, so those unchecks change no settings.
                    if (item != selectedItem)
                    {
                        item.CheckBoxSelectChecked = false;
                    }
                }
                // Checking an item changes Current in the registry immediately, before OK is
                // pressed.
                SimRegistry.SetSimSetting(SimProductListingsSetting.Current, selectedItem.ItemId);
                SimRegistry.SetSimSetting(SimProductListingsSetting.Previous, prevSelectedKey);
            }
        }

        /// <summary>
        /// EventHandler for the click even related to the Ok button
        /// Sets the product listing in the sim registry or displays error if user has not selected and item in the data view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void winButtonOK_Click(object sender, EventArgs e)
        {
            // -1 stands for no checked item, since real keys start at 0.
            int selectedItemKey = -1;
            foreach (ExpandableListViewItem item in productListingListView.Items)
            {
                if (item.CheckBoxSelectChecked)
                {
                    selectedItemKey = item.ItemId;
                    break;
                }
            }
            // With nothing checked, the form shows an error and stays open.
            if (selectedItemKey == -1)
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.Must_Select_Product_Listing, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
            }
            else
            {
                SimRegistry.SetSimSetting(SimProductListingsSetting.Current, selectedItemKey);
                // Compares against the manager's current listing to decide whether callers must
                // switch listings.
                if (SelectedProductListing != null)
                {
                    if (SimApplicationContext.Current.ProductListingManager.CurrentProductListingInfo == null ||
                        !SimApplicationContext.Current.ProductListingManager.CurrentProductListingInfo.Source.Equals(SelectedProductListing.Source, StringComparison.InvariantCultureIgnoreCase))
                    {
                        ProductListingChanged = true;
                    }
                }
                // An OK result makes FormClosed keep every change made while the dialog was open.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Handles the case of the Cancel button being selected then setting the dialogue result then the form is closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void winButtonCancel_Click(object sender, EventArgs e)
        {
            // Any non-OK result makes FormClosed restore the snapshot, undoing adds, edits,
            // removals and check changes.
            DialogResult = DialogResult.Cancel;
            Close();
        }
        /// <summary>
        /// Rollback deletes all entries present now and then writes each snapshot entry back under
        /// its original key.
        /// </summary>
        void ManageProductListingsForm_FormClosed(object sender, EventArgs e)
        {
            if (this.DialogResult != DialogResult.OK)
            {
                // Every listing present now is deleted by its real key, and the snapshot is
                // written back under its original keys, so Current and Previous stay valid.
                foreach (System.Collections.DictionaryEntry entry in SimRegistry.SimProductListings.GetAllItems())
                {
                    SimRegistry.SimProductListings.DeleteItem(entry.Key.ToString());
                }
                foreach (System.Collections.DictionaryEntry item in m_initialProductListing)
                {
                    SimRegistry.SimProductListings.SetItem(item.Key.ToString(), (ProductListingInfo)item.Value);
                }
                SimRegistry.SetSimSetting(SimProductListingsSetting.Current, m_initialDefaultPL);
            }
        }

        /// <summary>
        /// handles creating a new product listing and opening a new form once the new_button has been pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void winButtonNew_Click(object sender, EventArgs e)
        {
            // The current key is saved so it becomes Previous once the new listing is made
            // current.
            int prevKey = (int)SimRegistry.GetSimSetting(SimProductListingsSetting.Current);
            NewProductListingForm newPL = new NewProductListingForm();
            newPL.PageTitle = UIStrings.Add_ProductListing;
            newPL.HelpText = UIStrings.Add_ProductListing_Help;
            if (DialogResult.OK == newPL.ShowDialog(this))
            {
                ProductListingInfo newPLInfo = GetModifications(newPL);
                // AddItem assigns the key; the new listing is made current and RequireSIMUpdate is
                // cleared.
                string newKey = SimRegistry.SimProductListings.AddItem(newPLInfo);
                SimRegistry.SetSimSetting(SimProductListingsSetting.Current, Convert.ToInt32(newKey));
                SimRegistry.SetSimSetting(SimProductListingsSetting.Previous, prevKey);
                SimRegistry.SetSimSetting(SimProductListingsSetting.RequireSIMUpdate, 0);
                PopulateView();
            }
        }
        /// <summary>
        /// Builds a new ProductListingInfo from the editor's fields rather than changing the stored
        /// object.
        /// </summary>
        private ProductListingInfo GetModifications(NewProductListingForm form)
        {
            ProductListingInfo item = new ProductListingInfo();
            item.Source = form.Path;
            item.RefreshInterval = form.RefreshInterval;
            item.Username = form.UserName;
            item.Password = form.Password;
            item.IgnoreSignatureCheck = 2;
            // For a non-negative item id, the next update time stored for that id is carried over.
            if (form.ItemId >= 0)
            {
                item.NextPlUpdateTime = (string)SimRegistry.GetSimSetting(SimUpdateSetting.NextPlUpdateTime, form.ItemId);
            }
            // Uses the text after the last backslash; when there is none, LastIndexOf gives -1, so
            // the whole path is taken and the length check below falls back to the last '/'. For
            // example, a path ending in "/pl.xml" gives "pl.xml".
            item.Name = form.Path.Substring(form.Path.LastIndexOf('\\') + 1);
            if (item.Name.Length == form.Path.Length) // in case of Non-UNC paths
            {
                item.Name = form.Path.Substring(form.Path.LastIndexOf('/') + 1);
            }
            // A non-empty name typed in the editor overrides the name taken from the path.
            if (form.ProductListingName != string.Empty)
            {
                item.Name = form.ProductListingName;
            }
            item.Version = form.Version;
            return item;
        }

        /// <summary>
        /// Explicit interface members forward to the Form's own DialogResult and ShowDialog.
        /// </summary>
        DialogResult IPromptDialog.DialogResult
        {
            get { return DialogResult; }
        }

        DialogResult IPromptDialog.ShowDialog(IWin32Window win32Parent)
        {
            return ShowDialog(win32Parent);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: label and New button on row 1, the list view across all three columns
        /// on row 2, and OK and Cancel on row 3, with OK as the accept button and Cancel as the
        /// cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageProductListingsForm));
            this.label1 = new System.Windows.Forms.Label();
            this.winButtonOK = new System.Windows.Forms.Button();
            this.winButtonCancel = new System.Windows.Forms.Button();
            this.winButtonNew = new System.Windows.Forms.Button();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.productListingListView = new Alvovio.Installation.UI.Controls.ListView();
            this.tableLayoutPanelMain.SuspendLayout();
            this.SuspendLayout();
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // winButtonOK
            //
            resources.ApplyResources(this.winButtonOK, "winButtonOK");
            this.winButtonOK.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonOK.Name = "winButtonOK";
            this.winButtonOK.Click += new System.EventHandler(this.winButtonOK_Click);
            //
            // winButtonCancel
            //
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            //
            // winButtonNew
            //
            resources.ApplyResources(this.winButtonNew, "winButtonNew");
            this.winButtonNew.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonNew.Name = "winButtonNew";
            this.winButtonNew.Click += new System.EventHandler(this.winButtonNew_Click);
            //
            // tableLayoutPanelMain
            //
            this.tableLayoutPanelMain.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonOK, 1, 3);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 2, 3);
            this.tableLayoutPanelMain.Controls.Add(this.productListingListView, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonNew, 2, 1);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            //
            // productListingListView
            //
            this.tableLayoutPanelMain.SetColumnSpan(this.productListingListView, 3);
            this.productListingListView.CurrentSortBy = "Name";
            this.productListingListView.CurrentSortOrder = System.Windows.Forms.SortOrder.Ascending;
            resources.ApplyResources(this.productListingListView, "productListingListView");
            this.productListingListView.IgnoreEvents = false;
            this.productListingListView.Name = "productListingListView";
            this.productListingListView.SelectedItemColor = System.Drawing.Color.FromArgb(209, 221, 235);
            //
            // ManageProductListingsForm
            //
            this.AcceptButton = this.winButtonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.winButtonCancel;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageProductListingsForm";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
