namespace Alvovio.Installation.UI
{
    partial class UpdateProductsView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateProductsView));
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.labelAvailableUpdates = new System.Windows.Forms.Label();
            this.labelUpgradeBasedOnSelectionAbove = new System.Windows.Forms.Label();
            this.labelUninstallBasedOnSelectionabove = new System.Windows.Forms.Label();
            this.productsListView = new Alvovio.Installation.UI.Controls.ListView();
            this.productListViewForUninstall = new Alvovio.Installation.UI.Controls.ListView();
            this.linkHelpText = new System.Windows.Forms.LinkLabel();
            this.linkHelpText1 = new System.Windows.Forms.LinkLabel();
            this.winCheckBoxDeleteOfflineDocs = new Xceed.Editors.WinCheckBox();
            this.winButtonNext = new Xceed.Editors.WinButton();
            this.winButtonCancel = new Xceed.Editors.WinButton();
            this.dropDownFilter = new Alvovio.Installation.UI.Controls.DropDown();
            this.lblUHS = new System.Windows.Forms.Label();
            this.winTextUHSPort = new Xceed.Editors.WinTextBox();
            this.validationProvider1 = new Xceed.Validation.ValidationProvider();
            this.dataTypeCriterion1 = new Xceed.Validation.DataTypeCriterion();
            this.tableLayoutPanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.winTextUHSPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.labelAvailableUpdates, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.labelUpgradeBasedOnSelectionAbove, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.labelUninstallBasedOnSelectionabove, 0, 3);
            this.tableLayoutPanelMain.Controls.Add(this.productsListView, 0, 2);
            this.tableLayoutPanelMain.SetRowSpan(this.productsListView, 3);
            this.tableLayoutPanelMain.Controls.Add(this.productListViewForUninstall, 0, 4);
            this.tableLayoutPanelMain.Controls.Add(this.linkHelpText, 8, 1);
            this.tableLayoutPanelMain.Controls.Add(this.winCheckBoxDeleteOfflineDocs, 5, 1);
            this.tableLayoutPanelMain.Controls.Add(this.linkHelpText1, 7, 3);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 2, 5);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 8, 5);
            this.tableLayoutPanelMain.Controls.Add(this.dropDownFilter, 3, 0);
            this.tableLayoutPanelMain.Controls.Add(this.lblUHS, 5, 0);
            this.tableLayoutPanelMain.Controls.Add(this.winTextUHSPort, 6, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            // 
            // winCheckBoxDeleteOfflineDocs
            // 
            this.winCheckBoxDeleteOfflineDocs.Checked = false;
            this.winCheckBoxDeleteOfflineDocs.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.tableLayoutPanelMain.SetColumnSpan(this.winCheckBoxDeleteOfflineDocs, 3);
            resources.ApplyResources(this.winCheckBoxDeleteOfflineDocs, "winCheckBoxDeleteOfflineDocs");
            this.winCheckBoxDeleteOfflineDocs.Name = "winCheckBoxDeleteOfflineDocs";
            // 
            // labelAvailableUpdates
            // 
            resources.ApplyResources(this.labelAvailableUpdates, "labelAvailableUpdates");
            this.tableLayoutPanelMain.SetColumnSpan(this.labelAvailableUpdates, 3);
            this.labelAvailableUpdates.Name = "labelAvailableUpdates";
            // 
            // labelUpgradeBasedOnSelectionAbove
            // 
            resources.ApplyResources(this.labelUpgradeBasedOnSelectionAbove, "labelUpgradeBasedOnSelectionAbove");
            this.tableLayoutPanelMain.SetColumnSpan(this.labelUpgradeBasedOnSelectionAbove, 4);
            this.labelUpgradeBasedOnSelectionAbove.Name = "labelUpgradeBasedOnSelectionAbove";
            // 
            // labelUninstallBasedOnSelectionabove
            // 
            resources.ApplyResources(this.labelUninstallBasedOnSelectionabove, "labelUninstallBasedOnSelectionabove");
            this.tableLayoutPanelMain.SetColumnSpan(this.labelUninstallBasedOnSelectionabove, 4);
            this.labelUninstallBasedOnSelectionabove.Name = "labelUninstallBasedOnSelectionabove";
            // 
            // productsListView
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.productsListView, 12);
            this.productsListView.CurrentSortBy = "";
            this.productsListView.CurrentSortOrder = System.Windows.Forms.SortOrder.None;
            resources.ApplyResources(this.productsListView, "productsListView");
            this.productsListView.IgnoreEvents = false;
            this.productsListView.Name = "productsListView";
            this.productsListView.SelectedItemColor = System.Drawing.Color.FromArgb(209, 221, 235);
            this.productsListView.SelectedListViewItem = null;
            // 
            // productListViewForUninstall
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.productListViewForUninstall, 12);
            this.productListViewForUninstall.CurrentSortBy = "";
            this.productListViewForUninstall.CurrentSortOrder = System.Windows.Forms.SortOrder.None;
            resources.ApplyResources(this.productListViewForUninstall, "productListViewForUninstall");
            this.productListViewForUninstall.IgnoreEvents = false;
            this.productListViewForUninstall.Visible = false;
            this.productListViewForUninstall.Name = "productListViewForUninstall";
            this.productListViewForUninstall.SelectedItemColor = System.Drawing.Color.FromArgb(209, 221, 235);
            this.productListViewForUninstall.SelectedListViewItem = null;
            // 
            // linkHelpText
            // 
            resources.ApplyResources(this.linkHelpText, "linkHelpText");
            this.linkHelpText.Name = "linkHelpText";
            this.linkHelpText.TabStop = true;
            this.linkHelpText.Click += new System.EventHandler(this.linkHelpText_Click);
            // 
            // linkHelpText1
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.linkHelpText1, 2);
            resources.ApplyResources(this.linkHelpText1, "linkHelpText1");
            this.linkHelpText1.Name = "linkHelpText1";
            this.linkHelpText1.TabStop = true;
            this.linkHelpText1.Click += new System.EventHandler(this.linkHelpText1_Click);
            this.linkHelpText1.Visible = false;
            // 
            // winButtonNext
            // 
            resources.ApplyResources(this.winButtonNext, "winButtonNext");
            this.winButtonNext.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.tableLayoutPanelMain.SetColumnSpan(this.winButtonNext, 6);
            this.winButtonNext.Name = "winButtonNext";
            this.winButtonNext.Click += new System.EventHandler(this.winButtonConfirmInstall_Click);
            // 
            // winButtonCancel
            // 
            this.winButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            // 
            // dropDownFilter
            // 
            this.dropDownFilter.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.dropDownFilter.ButtonFontFamily = "Microsoft Sans Serif";
            this.dropDownFilter.ButtonText = null;
            this.dropDownFilter.ButtonTextFontSize = 8.25F;
            this.tableLayoutPanelMain.SetColumnSpan(this.dropDownFilter, 2);
            resources.ApplyResources(this.dropDownFilter, "dropDownFilter");
            this.dropDownFilter.Name = "dropDownFilter";
            this.dropDownFilter.SelectedItem = null;
            this.dropDownFilter.Type = null;
            // 
            // lblUHS
            // 
            resources.ApplyResources(this.lblUHS, "lblUHS");
            this.lblUHS.Image = global::Alvovio.Installation.Properties.Resources.info16;
            this.lblUHS.Name = "lblUHS";
            this.lblUHS.MouseHover += new System.EventHandler(this.lblUHS_MouseHover);
            // 
            // winTextUHSPort
            // 
            resources.ApplyResources(this.winTextUHSPort, "winTextUHSPort");
            this.winTextUHSPort.BorderStyle = Xceed.Editors.EnhancedBorderStyle.Solid;
            this.tableLayoutPanelMain.SetColumnSpan(this.winTextUHSPort, 2);
            this.winTextUHSPort.Controls.Add(this.winTextUHSPort.TextBoxArea);
            this.winTextUHSPort.DropDownButton = null;
            this.winTextUHSPort.Name = "winTextUHSPort";
            this.validationProvider1.SetValidationExpression(this.winTextUHSPort, this.dataTypeCriterion1);
            // 
            // validationProvider1
            // 
            this.validationProvider1.Icon = ((System.Drawing.Icon)(resources.GetObject("validationProvider1.Icon")));
            // 
            // dataTypeCriterion1
            // 
            this.dataTypeCriterion1.CaseSensitive = false;
            this.dataTypeCriterion1.CriterionName = "winTextBoxWebPort Criterion";
            this.dataTypeCriterion1.DataType = Xceed.Validation.ValidationDataType.Integer;
            this.dataTypeCriterion1.RequiredField = true;
            this.dataTypeCriterion1.Trim = true;
            this.dataTypeCriterion1.ValidationLevel = Xceed.Validation.ValidationLevel.OnLostFocus;
            this.labelUninstallBasedOnSelectionabove.Visible = false;
            // 
            // UpdateProductsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "UpdateProductsView";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.winTextUHSPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private Alvovio.Installation.UI.Controls.DropDown dropDownFilter;
        private System.Windows.Forms.Label labelAvailableUpdates;
        private System.Windows.Forms.Label labelUpgradeBasedOnSelectionAbove;
        private System.Windows.Forms.Label labelUninstallBasedOnSelectionabove;
        private Alvovio.Installation.UI.Controls.ListView productsListView;
        private Alvovio.Installation.UI.Controls.ListView productListViewForUninstall;
        private System.Windows.Forms.LinkLabel linkHelpText;
        private System.Windows.Forms.LinkLabel linkHelpText1;
        private Xceed.Editors.WinButton winButtonNext;
        private Xceed.Editors.WinButton winButtonCancel;
        private System.Windows.Forms.Label lblUHS;
        private Xceed.Editors.WinTextBox winTextUHSPort;
        private Xceed.Validation.ValidationProvider validationProvider1;
        private Xceed.Validation.DataTypeCriterion dataTypeCriterion1;
        private Xceed.Editors.WinCheckBox winCheckBoxDeleteOfflineDocs;
    }
}
