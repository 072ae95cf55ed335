namespace Alvovio.Installation.UI
{
    partial class HotFixesProductsView
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HotFixesProductsView));
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.winButtonCancel = new Xceed.Editors.WinButton();
            this.winButtonNext = new Xceed.Editors.WinButton();
            this.productsListView = new Alvovio.Installation.UI.Controls.ListView();
            this.labelAvailableHotFixes = new System.Windows.Forms.Label();
            this.winCheckBoxShowAllOlderHotFixesVersions = new Xceed.Editors.WinCheckBox();
            this.winCheckBoxSelectAllLatestHotFixes = new Xceed.Editors.WinCheckBox();
            this.pnlWarnAllLatest = new System.Windows.Forms.Panel();
            this.pbWarnAllLatest = new System.Windows.Forms.PictureBox();
            this.lblWarnAllLatest = new System.Windows.Forms.Label();
            this.tableLayoutPanelMain.SuspendLayout();
            this.pnlWarnAllLatest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbWarnAllLatest)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 8, 4);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 2, 4);
            this.tableLayoutPanelMain.Controls.Add(this.productsListView, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.labelAvailableHotFixes, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.winCheckBoxShowAllOlderHotFixesVersions, 0, 3);
            this.tableLayoutPanelMain.Controls.Add(this.winCheckBoxSelectAllLatestHotFixes, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.pnlWarnAllLatest, 4, 1);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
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
            this.tableLayoutPanelMain.SetColumnSpan(this.winButtonNext, 6);
            this.winButtonNext.Name = "winButtonNext";
            this.winButtonNext.Click += new System.EventHandler(this.winButtonConfirmInstall_Click);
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
            // 
            // labelAvailableHotFixes
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.labelAvailableHotFixes, 4);
            resources.ApplyResources(this.labelAvailableHotFixes, "labelAvailableHotFixes");
            this.labelAvailableHotFixes.Name = "labelAvailableHotFixes";
            // 
            // winCheckBoxShowAllOlderHotFixesVersions
            // 
            this.winCheckBoxShowAllOlderHotFixesVersions.Checked = false;
            this.winCheckBoxShowAllOlderHotFixesVersions.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.tableLayoutPanelMain.SetColumnSpan(this.winCheckBoxShowAllOlderHotFixesVersions, 4);
            resources.ApplyResources(this.winCheckBoxShowAllOlderHotFixesVersions, "winCheckBoxShowAllOlderHotFixesVersions");
            this.winCheckBoxShowAllOlderHotFixesVersions.Name = "winCheckBoxShowAllOlderHotFixesVersions";
            this.winCheckBoxShowAllOlderHotFixesVersions.CheckedChanged += new System.EventHandler(this.winCheckBoxShowAllOlderHotFixesVersions_CheckedChanged);
            // 
            // winCheckBoxSelectAllLatestHotFixes
            // 
            this.winCheckBoxSelectAllLatestHotFixes.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.tableLayoutPanelMain.SetColumnSpan(this.winCheckBoxSelectAllLatestHotFixes, 4);
            resources.ApplyResources(this.winCheckBoxSelectAllLatestHotFixes, "winCheckBoxSelectAllLatestHotFixes");
            this.winCheckBoxSelectAllLatestHotFixes.Checked = true;
            this.winCheckBoxSelectAllLatestHotFixes.Name = "winCheckBoxSelectAllLatestHotFixes";
            this.winCheckBoxSelectAllLatestHotFixes.CheckedChanged += new System.EventHandler(this.winCheckBoxSelectAllLatestHotFixes_CheckedChanged);
            // 
            // pnlWarnAllLatest
            // 
            resources.ApplyResources(this.pnlWarnAllLatest, "pnlWarnAllLatest");
            this.tableLayoutPanelMain.SetColumnSpan(this.pnlWarnAllLatest, 5);
            this.pnlWarnAllLatest.Controls.Add(this.pbWarnAllLatest);
            this.pnlWarnAllLatest.Controls.Add(this.lblWarnAllLatest);
            this.pnlWarnAllLatest.Name = "pnlWarnAllLatest";
            // 
            // pbWarnAllLatest
            // 
            this.pbWarnAllLatest.Image = Alvovio.Installation.Properties.Resources.warning32;
            resources.ApplyResources(this.pbWarnAllLatest, "pbWarnAllLatest");
            this.pbWarnAllLatest.Name = "pbWarnAllLatest";
            this.pbWarnAllLatest.TabStop = false;
            // 
            // lblWarnAllLatest
            // 
            resources.ApplyResources(this.lblWarnAllLatest, "lblWarnAllLatest");
            this.lblWarnAllLatest.Name = "lblWarnAllLatest";
            // 
            // HotFixesProductsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "HotFixesProductsView";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.pnlWarnAllLatest.ResumeLayout(false);
            this.pnlWarnAllLatest.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbWarnAllLatest)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private Xceed.Editors.WinButton winButtonCancel;
        private Xceed.Editors.WinButton winButtonNext;
        private Alvovio.Installation.UI.Controls.ListView productsListView;
        private System.Windows.Forms.Label labelAvailableHotFixes;
        private Xceed.Editors.WinCheckBox winCheckBoxShowAllOlderHotFixesVersions;
        private Xceed.Editors.WinCheckBox winCheckBoxSelectAllLatestHotFixes;
        private System.Windows.Forms.Label lblWarnAllLatest;
        private System.Windows.Forms.PictureBox pbWarnAllLatest;
        private System.Windows.Forms.Panel pnlWarnAllLatest;
    }
}
