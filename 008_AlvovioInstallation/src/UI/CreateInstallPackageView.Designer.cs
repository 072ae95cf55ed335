namespace Alvovio.Installation.UI
{
    partial class CreateInstallPackageView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Xceed.Editors.WinButton winButtonBrowseOutputLocation;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private Xceed.Editors.WinTextBox winTextBoxSearch;
        private Alvovio.Installation.UI.Controls.DropDown dropDownFilter;
        private Alvovio.Installation.UI.Controls.DropDown dropDownFilterType;
        private Xceed.Editors.WinButton winButtonNext;
        private Xceed.Editors.WinButton winButtonCancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelAvailableProducts;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogOutputLocation;
        private Alvovio.Installation.UI.Controls.ListView productsListView;
        private System.Windows.Forms.Label label1;
        private Xceed.Editors.WinTextBox winTextBoxOutputLocation;
        private Xceed.Editors.WinCheckBox winCheckBoxShowOlderVersions;
        private Xceed.Editors.WinButton winButtonImportProductHistory;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateInstallPackageView));
            this.winButtonBrowseOutputLocation = new Xceed.Editors.WinButton();
            this.label4 = new System.Windows.Forms.Label();
            this.winButtonCancel = new Xceed.Editors.WinButton();
            this.winButtonNext = new Xceed.Editors.WinButton();
            this.dropDownFilterType = new Alvovio.Installation.UI.Controls.DropDown();
            this.dropDownFilter = new Alvovio.Installation.UI.Controls.DropDown();
            this.winTextBoxSearch = new Xceed.Editors.WinTextBox();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.winButtonImportProductHistory = new Xceed.Editors.WinButton();
            this.winTextBoxOutputLocation = new Xceed.Editors.WinTextBox();
            this.labelAvailableProducts = new System.Windows.Forms.Label();
            this.productsListView = new Alvovio.Installation.UI.Controls.ListView();
            this.label1 = new System.Windows.Forms.Label();
            this.winCheckBoxShowOlderVersions = new Xceed.Editors.WinCheckBox();
            this.folderBrowserDialogOutputLocation = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxSearch)).BeginInit();
            this.tableLayoutPanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxOutputLocation)).BeginInit();
            this.SuspendLayout();
            // 
            // winButtonBrowseOutputLocation
            // 
            resources.ApplyResources(this.winButtonBrowseOutputLocation, "winButtonBrowseOutputLocation");
            this.winButtonBrowseOutputLocation.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonBrowseOutputLocation.Name = "winButtonBrowseOutputLocation";
            this.winButtonBrowseOutputLocation.Click += new System.EventHandler(this.winButtonBrowseOutputLocation_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // winButtonCancel
            // 
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            // 
            // winButtonNext
            // 
            resources.ApplyResources(this.winButtonNext, "winButtonNext");
            this.winButtonNext.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.tableLayoutPanelMain.SetColumnSpan(this.winButtonNext, 5);
            this.winButtonNext.Name = "winButtonNext";
            this.winButtonNext.Click += new System.EventHandler(this.winButtonNext_Click);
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
            this.winTextBoxSearch.TextBoxArea.RawText = resources.GetString("winTextBoxSearch.TextBoxArea.RawText");
            this.winTextBoxSearch.TextBoxArea.TabIndex = ((int)(resources.GetObject("winTextBoxSearch.TextBoxArea.TabIndex")));
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.winTextBoxOutputLocation, 1, 4);
            this.tableLayoutPanelMain.Controls.Add(this.winTextBoxSearch, 6, 0);
            this.tableLayoutPanelMain.Controls.Add(this.dropDownFilter, 2, 0);
            this.tableLayoutPanelMain.Controls.Add(this.dropDownFilterType, 4, 0);
            this.tableLayoutPanelMain.Controls.Add(this.labelAvailableProducts, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 7, 5);
            this.tableLayoutPanelMain.Controls.Add(this.productsListView, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.label4, 0, 4);
            this.tableLayoutPanelMain.Controls.Add(this.label1, 0, 3);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonImportProductHistory, 3, 3);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 2, 5);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonBrowseOutputLocation, 7, 4);
            this.tableLayoutPanelMain.Controls.Add(this.winCheckBoxShowOlderVersions, 0, 2);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            // 
            // winButtonImportProductHistory
            // 
            this.winButtonImportProductHistory.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.tableLayoutPanelMain.SetColumnSpan(this.winButtonImportProductHistory, 2);
            resources.ApplyResources(this.winButtonImportProductHistory, "winButtonImportProductHistory");
            this.winButtonImportProductHistory.Name = "winButtonBrowseOutputLocation";
            this.winButtonImportProductHistory.Click += new System.EventHandler(this.winButtonImportProductHistory_Click);
            // 
            // winTextBoxOutputLocation
            // 
            this.winTextBoxOutputLocation.BackColor = System.Drawing.SystemColors.Window;
            this.winTextBoxOutputLocation.BorderStyle = Xceed.Editors.EnhancedBorderStyle.Solid;
            this.tableLayoutPanelMain.SetColumnSpan(this.winTextBoxOutputLocation, 6);
            resources.ApplyResources(this.winTextBoxOutputLocation, "winTextBoxOutputLocation");
            this.winTextBoxOutputLocation.DropDownButton = null;
            this.winTextBoxOutputLocation.Name = "winTextBoxOutputLocation";
            this.winTextBoxOutputLocation.TextBoxArea.Name = "";
            this.winTextBoxOutputLocation.TextBoxArea.TabIndex = ((int)(resources.GetObject("winTextBoxOutputLocation.TextBoxArea.TabIndex")));
            // 
            // labelAvailableProducts
            // 
            resources.ApplyResources(this.labelAvailableProducts, "labelAvailableProducts");
            this.tableLayoutPanelMain.SetColumnSpan(this.labelAvailableProducts, 2);
            this.labelAvailableProducts.Name = "labelAvailableProducts";
            // 
            // productsListView
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.productsListView, 9);
            this.productsListView.CurrentSortBy = "";
            this.productsListView.CurrentSortOrder = System.Windows.Forms.SortOrder.None;
            resources.ApplyResources(this.productsListView, "productsListView");
            this.productsListView.IgnoreEvents = false;
            this.productsListView.Name = "productsListView";
            this.productsListView.SelectedItemColor = System.Drawing.Color.FromArgb(209, 221, 235);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.tableLayoutPanelMain.SetColumnSpan(this.label1, 6);
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label1.Name = "label1";
            // 
            // winCheckBoxShowOlderVersions
            // 
            this.winCheckBoxShowOlderVersions.Checked = false;
            this.winCheckBoxShowOlderVersions.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.tableLayoutPanelMain.SetColumnSpan(this.winCheckBoxShowOlderVersions, 4);
            resources.ApplyResources(this.winCheckBoxShowOlderVersions, "winCheckBoxShowOlderVersions");
            this.winCheckBoxShowOlderVersions.Name = "winCheckBoxShowOlderVersions";
            this.winCheckBoxShowOlderVersions.Click += new System.EventHandler(this.winCheckBoxShowOlderVersions_Click);
            // 
            // CreateInstallPackageView
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "CreateInstallPackageView";
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxSearch)).EndInit();
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.winTextBoxOutputLocation)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
