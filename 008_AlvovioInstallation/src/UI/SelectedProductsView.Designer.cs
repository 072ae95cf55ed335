namespace Alvovio.Installation.UI
{
    partial class SelectedProductsView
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedProductsView));
            this.winButtonBack = new Xceed.Editors.WinButton();
            this.winButtonNext = new Xceed.Editors.WinButton();
            this.winButtonCancel = new Xceed.Editors.WinButton();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.smartOptionListProducts = new Xceed.SmartUI.Controls.OptionList.SmartOptionList(this.components);
            this.node2 = new Xceed.SmartUI.Controls.OptionList.Node();
            this.node3 = new Xceed.SmartUI.Controls.OptionList.Node("Client Management Suite II");
            this.checkBoxNode9 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Inventory Solution");
            this.checkBoxNode10 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Language Pack");
            this.checkBoxNode11 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Another Feature");
            this.checkBoxNode12 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Software Delivery Solution");
            this.checkBoxNode13 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Language Pack");
            this.checkBoxNode14 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Still Another Feature");
            this.node4 = new Xceed.SmartUI.Controls.OptionList.Node("Software Virtualization Solution");
            this.checkBoxNode15 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Language Pack");
            this.checkBoxNode16 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("And Yet Another Feature");
            this.labelAvailableProducts = new System.Windows.Forms.Label();
            this.b = new Xceed.Editors.WinButton();
            this.checkBoxNode5 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Pocket PC Inventory Solution");
            this.checkBoxNode6 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Language Pack");
            this.checkBoxNode7 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Another Component");
            this.checkBoxNode2 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Inventory Solution");
            this.checkBoxNode3 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Language Pack");
            this.checkBoxNode4 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Another component");
            this.node1 = new Xceed.SmartUI.Controls.OptionList.Node("Client Management Suite");
            this.checkBoxNode8 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Palm Pilot Inventory Solution");
            this.checkBoxNode1 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Yet Another Component");
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.tableLayoutPanelMain.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.smartOptionListProducts)).BeginInit();
            this.SuspendLayout();
            // 
            // winButtonBack
            // 
            resources.ApplyResources(this.winButtonBack, "winButtonBack");
            this.winButtonBack.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.tableLayoutPanelMain.SetColumnSpan(this.winButtonBack, 2);
            this.winButtonBack.Name = "winButtonBack";
            this.winButtonBack.Click += new System.EventHandler(this.winButtonBack_Click);
            // 
            // winButtonNext
            // 
            resources.ApplyResources(this.winButtonNext, "winButtonNext");
            this.winButtonNext.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonNext.Name = "winButtonNext";
            this.winButtonNext.Click += new System.EventHandler(this.winButtonNext_Click);
            // 
            // winButtonCancel
            // 
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.winButtonBack, 1, 5);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 3, 5);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 4, 5);
            this.tableLayoutPanelMain.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(this.labelAvailableProducts, 0, 0);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanelMain.SetColumnSpan(this.panel1, 5);
            this.panel1.Controls.Add(this.smartOptionListProducts);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.tableLayoutPanelMain.SetRowSpan(this.panel1, 4);
            // 
            // smartOptionListProducts
            // 
            this.smartOptionListProducts.BackColor = System.Drawing.Color.White;
            this.smartOptionListProducts.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.smartOptionListProducts, "smartOptionListProducts");
            this.smartOptionListProducts.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.node2});
            this.smartOptionListProducts.Name = "smartOptionListProducts";
            this.smartOptionListProducts.ShowLines = false;
            this.smartOptionListProducts.UIStyle = Xceed.SmartUI.UIStyle.UIStyle.WindowsClassic;
            // 
            // node2
            // 
            resources.ApplyResources(this.node2, "node2");
            this.node2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.node2.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.node3,
            this.node4});
            this.node2.Name = "node2";
            this.node2.Visible = false;
            // 
            // node3
            // 
            resources.ApplyResources(this.node3, "node3");
            this.node3.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode9,
            this.checkBoxNode12});
            this.node3.Name = "node3";
            // 
            // checkBoxNode9
            // 
            this.checkBoxNode9.Checked = true;
            this.checkBoxNode9.Expanded = false;
            this.checkBoxNode9.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode10,
            this.checkBoxNode11});
            this.checkBoxNode9.Name = "checkBoxNode9";
            resources.ApplyResources(this.checkBoxNode9, "checkBoxNode9");
            // 
            // checkBoxNode10
            // 
            this.checkBoxNode10.Checked = true;
            this.checkBoxNode10.Name = "checkBoxNode10";
            resources.ApplyResources(this.checkBoxNode10, "checkBoxNode10");
            // 
            // checkBoxNode11
            // 
            this.checkBoxNode11.Checked = true;
            this.checkBoxNode11.Name = "checkBoxNode11";
            resources.ApplyResources(this.checkBoxNode11, "checkBoxNode11");
            // 
            // checkBoxNode12
            // 
            this.checkBoxNode12.Checked = true;
            this.checkBoxNode12.Expanded = false;
            this.checkBoxNode12.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode13,
            this.checkBoxNode14});
            this.checkBoxNode12.Name = "checkBoxNode12";
            resources.ApplyResources(this.checkBoxNode12, "checkBoxNode12");
            // 
            // checkBoxNode13
            // 
            this.checkBoxNode13.Checked = true;
            this.checkBoxNode13.Name = "checkBoxNode13";
            resources.ApplyResources(this.checkBoxNode13, "checkBoxNode13");
            // 
            // checkBoxNode14
            // 
            this.checkBoxNode14.Checked = true;
            this.checkBoxNode14.Name = "checkBoxNode14";
            resources.ApplyResources(this.checkBoxNode14, "checkBoxNode14");
            // 
            // node4
            // 
            this.node4.Expanded = false;
            resources.ApplyResources(this.node4, "node4");
            this.node4.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode15,
            this.checkBoxNode16});
            this.node4.Name = "node4";
            // 
            // checkBoxNode15
            // 
            this.checkBoxNode15.Checked = true;
            this.checkBoxNode15.Name = "checkBoxNode15";
            resources.ApplyResources(this.checkBoxNode15, "checkBoxNode15");
            // 
            // checkBoxNode16
            // 
            this.checkBoxNode16.Checked = true;
            this.checkBoxNode16.Name = "checkBoxNode16";
            resources.ApplyResources(this.checkBoxNode16, "checkBoxNode16");
            // 
            // labelAvailableProducts
            // 
            resources.ApplyResources(this.labelAvailableProducts, "labelAvailableProducts");
            this.tableLayoutPanelMain.SetColumnSpan(this.labelAvailableProducts, 2);
            this.labelAvailableProducts.Name = "labelAvailableProducts";
            // 
            // b
            // 
            resources.ApplyResources(this.b, "b");
            this.b.Name = "b";
            // 
            // checkBoxNode5
            // 
            this.checkBoxNode5.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode6,
            this.checkBoxNode7});
            this.checkBoxNode5.Name = "checkBoxNode5";
            resources.ApplyResources(this.checkBoxNode5, "checkBoxNode5");
            // 
            // checkBoxNode6
            // 
            this.checkBoxNode6.Name = "checkBoxNode6";
            resources.ApplyResources(this.checkBoxNode6, "checkBoxNode6");
            // 
            // checkBoxNode7
            // 
            this.checkBoxNode7.Name = "checkBoxNode7";
            resources.ApplyResources(this.checkBoxNode7, "checkBoxNode7");
            // 
            // checkBoxNode2
            // 
            resources.ApplyResources(this.checkBoxNode2, "checkBoxNode2");
            this.checkBoxNode2.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode3,
            this.checkBoxNode4});
            this.checkBoxNode2.Key = "Sample";
            this.checkBoxNode2.Name = "checkBoxNode2";
            // 
            // checkBoxNode3
            // 
            resources.ApplyResources(this.checkBoxNode3, "checkBoxNode3");
            this.checkBoxNode3.Key = "Sample";
            this.checkBoxNode3.Name = "checkBoxNode3";
            // 
            // checkBoxNode4
            // 
            resources.ApplyResources(this.checkBoxNode4, "checkBoxNode4");
            this.checkBoxNode4.Name = "checkBoxNode4";
            // 
            // node1
            // 
            this.node1.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode2});
            this.node1.Name = "node1";
            resources.ApplyResources(this.node1, "node1");
            // 
            // checkBoxNode8
            // 
            this.checkBoxNode8.Name = "checkBoxNode8";
            resources.ApplyResources(this.checkBoxNode8, "checkBoxNode8");
            // 
            // checkBoxNode1
            // 
            this.checkBoxNode1.Name = "checkBoxNode1";
            resources.ApplyResources(this.checkBoxNode1, "checkBoxNode1");
            // 
            // SelectedProductsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "SelectedProductsView";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.smartOptionListProducts)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Xceed.Editors.WinButton winButtonBack;
        private Xceed.Editors.WinButton winButtonNext;
        private Xceed.Editors.WinButton winButtonCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode5;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode6;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode7;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode2;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode3;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode4;
        private Xceed.SmartUI.Controls.OptionList.Node node1;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode8;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode1;
        private Xceed.Editors.WinButton b;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Panel panel1;
        private Xceed.SmartUI.Controls.OptionList.SmartOptionList smartOptionListProducts;
        private Xceed.SmartUI.Controls.OptionList.Node node2;
        private Xceed.SmartUI.Controls.OptionList.Node node3;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode9;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode10;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode11;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode12;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode13;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode14;
        private Xceed.SmartUI.Controls.OptionList.Node node4;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode15;
        private Xceed.SmartUI.Controls.OptionList.CheckBoxNode checkBoxNode16;
        private System.Windows.Forms.Label labelAvailableProducts;
    }
}
