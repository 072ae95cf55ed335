namespace Alvovio.Installation.UI
{
    partial class InstallOptionsView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallOptionsView));
            this.winButtonCancel = new Xceed.Editors.WinButton();
            this.winButtonNext = new Xceed.Editors.WinButton();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.winButtonBack = new Xceed.Editors.WinButton();
            this.labelAvailableFeatures = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.featureListView = new Alvovio.Installation.UI.Controls.ListView();
            this.tableLayoutPanelMain.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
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
            this.winButtonNext.Name = "winButtonNext";
            this.winButtonNext.Click += new System.EventHandler(this.winButtonNext_Click);
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.winButtonBack, 1, 3);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 2, 3);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 3, 3);
            this.tableLayoutPanelMain.Controls.Add(this.labelAvailableFeatures, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            // 
            // winButtonBack
            // 
            resources.ApplyResources(this.winButtonBack, "winButtonBack");
            this.winButtonBack.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonBack.Name = "winButtonBack";
            this.winButtonBack.Click += new System.EventHandler(this.winButtonBack_Click);
            // 
            // labelAvailableFeatures
            // 
            resources.ApplyResources(this.labelAvailableFeatures, "labelAvailableFeatures");
            this.labelAvailableFeatures.Name = "labelAvailableFeatures";
            // 
            // panel1
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.panel1, 4);
            this.panel1.Controls.Add(this.featureListView);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.tableLayoutPanelMain.SetRowSpan(this.panel1, 2);
            // 
            // featureListView
            // 
            this.featureListView.CurrentSortBy = "Version";
            this.featureListView.CurrentSortOrder = System.Windows.Forms.SortOrder.Ascending;
            resources.ApplyResources(this.featureListView, "featureListView");
            this.featureListView.IgnoreEvents = false;
            this.featureListView.Name = "featureListView";
            this.featureListView.SelectedItemColor = System.Drawing.Color.FromArgb(((int)(((byte)(209)))), ((int)(((byte)(221)))), ((int)(((byte)(235)))));
            // 
            // InstallOptionsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "InstallOptionsView";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        #endregion

        private Xceed.Editors.WinButton winButtonCancel;
        private Xceed.Editors.WinButton winButtonNext;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private Xceed.Editors.WinButton winButtonBack;
        private System.Windows.Forms.Label labelAvailableFeatures;
        private Alvovio.Installation.UI.Controls.ListView featureListView;
        private System.Windows.Forms.Panel panel1;
    }
}
