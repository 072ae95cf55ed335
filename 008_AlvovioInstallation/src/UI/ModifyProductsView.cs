/*
 * A setup-wizard page that shows installed products as a checkable tree in an Xceed
 * SmartOptionList inside a table layout. The constructor builds every control and sample node
 * through InitializeComponent. InitializeView, which needs the page already hosted on a
 * ParentForm, binds Enter and Escape to Next and Cancel. It then replaces the list's contents with
 * a freshly built root node, keeping Next disabled until that rebuild is done.
 */
using Alvovio.Installation.PlatformInterface;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls.OptionList;

namespace Alvovio.Installation.UI
{
    public class ModifyProductsView : BaseView, IView
    {
        /// <summary>
        /// Set in InitializeView to smartOptionListProducts.Items, so it is null until that method
        /// has run.
        /// </summary>
        SmartItemCollection items;
        private IContainer components;
        private WinButton winButtonNext;
        private WinButton winButtonCancel;
        private TableLayoutPanel tableLayoutPanelMain;
        private CheckBoxNode checkBoxNode5;
        private CheckBoxNode checkBoxNode6;
        private CheckBoxNode checkBoxNode7;
        private CheckBoxNode checkBoxNode2;
        private CheckBoxNode checkBoxNode3;
        private CheckBoxNode checkBoxNode4;
        private Node node1;
        private CheckBoxNode checkBoxNode8;
        private CheckBoxNode checkBoxNode1;
        private WinButton b;
        private Label labelAvailableProducts;
        private Panel panel2;
        private SmartOptionList smartOptionListProducts;
        private Node node2;
        private Node node3;
        private CheckBoxNode checkBoxNode9;
        private CheckBoxNode checkBoxNode10;
        private CheckBoxNode checkBoxNode11;
        private CheckBoxNode checkBoxNode12;
        private CheckBoxNode checkBoxNode13;
        private CheckBoxNode checkBoxNode14;
        private Node node4;
        private CheckBoxNode checkBoxNode15;
        private CheckBoxNode checkBoxNode16;
        private TableLayoutPanel tableLayoutPanel1;
        private WinButton winButtonBack;
        private WinButton winButton1;
        private WinButton winButton2;
        private Panel panel1;
        private SmartOptionList smartOptionList1;
        private Node node5;
        private Node node6;
        private CheckBoxNode checkBoxNode17;
        private CheckBoxNode checkBoxNode18;
        private CheckBoxNode checkBoxNode19;
        private CheckBoxNode checkBoxNode20;
        private CheckBoxNode checkBoxNode21;
        private CheckBoxNode checkBoxNode22;
        private Node node7;
        private CheckBoxNode checkBoxNode23;
        private CheckBoxNode checkBoxNode24;
        private Label label1;

        public override string PageTitle
        {
            get { return UIStrings.Modify_Installed_Features; }
        }

        public override string HelpText
        {
            get { return UIStrings.Select_Components_To_Modify; }
        }

        public ModifyProductsView()
        {
            InitializeComponent();
        }

        public override void CleanupView()
        {

        }

        public override void InitializeView()
        {
             
            // Next is disabled before it becomes the form's AcceptButton, so Enter cannot trigger
            // it until it is re-enabled below.
            winButtonNext.Enabled = false;

            // ParentForm must be non-null here, so this view has to be placed on a form before
            // InitializeView is called.
            base.ParentForm.AcceptButton = winButtonNext;           
            base.ParentForm.CancelButton = winButtonCancel; 

                                
            items = smartOptionListProducts.Items;    
            // Clearing drops the sample tree that InitializeComponent placed in the list (node2
            // and its children), leaving only the nodes built here.
            items.Clear();

            Node root = new Node(UIStrings.Products);
            // Styled like the designer's node2, so the runtime root looks the same as the
            // design-time one.
            root.ForeColor = Color.MidnightBlue;
            root.Font = new Font("Arial", 8.25f, FontStyle.Bold);               
            root.Items.Clear();

            // Children are attached while the root is still detached, before it is added to the
            // list.
            CreateAndAddNodes(root);         
            items.Add(root);

            // Next becomes available once the tree has been built.
            winButtonNext.Enabled = true;

            base.InitializeView();
        }

        private void CreateAndAddNodes(Node node)
        {
                                               
        }

        protected override void Dispose(bool disposing)
        {
            // Both SmartOptionLists were created with this container, so disposing it also
            // disposes them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
       
        /// <summary>
        /// Layout is suspended and BeginInit is called before any property is set, then resumed at
        /// the end so layout runs once. Only tableLayoutPanelMain is added to this view's Controls.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModifyProductsView));
            this.winButtonNext = new Xceed.Editors.WinButton();
            this.winButtonCancel = new Xceed.Editors.WinButton();
            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.labelAvailableProducts = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.winButtonBack = new Xceed.Editors.WinButton();
            this.winButton1 = new Xceed.Editors.WinButton();
            this.winButton2 = new Xceed.Editors.WinButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.smartOptionList1 = new Xceed.SmartUI.Controls.OptionList.SmartOptionList(components);
            this.node5 = new Xceed.SmartUI.Controls.OptionList.Node();
            this.node6 = new Xceed.SmartUI.Controls.OptionList.Node("Client Management Suite II");
            this.checkBoxNode17 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Inventory Solution");
            this.checkBoxNode18 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Language Pack");
            this.checkBoxNode19 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Another Feature");
            this.checkBoxNode20 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Software Delivery Solution");
            this.checkBoxNode21 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Language Pack");
            this.checkBoxNode22 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Still Another Feature");
            this.node7 = new Xceed.SmartUI.Controls.OptionList.Node("Software Virtualization Solution");
            this.checkBoxNode23 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("Language Pack");
            this.checkBoxNode24 = new Xceed.SmartUI.Controls.OptionList.CheckBoxNode("And Yet Another Feature");
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanelMain.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.smartOptionListProducts)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.smartOptionList1)).BeginInit();
            this.SuspendLayout();
            // 
            // winButtonNext
            // 
            resources.ApplyResources(this.winButtonNext, "winButtonNext");
            this.winButtonNext.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonNext.Name = "winButtonNext";
            // 
            // winButtonCancel
            // 
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.winButtonCancel.Name = "winButtonCancel";
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 3, 6);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 4, 6);
            this.tableLayoutPanelMain.Controls.Add(this.labelAvailableProducts, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(this.panel2, 0, 1);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            // 
            // labelAvailableProducts
            // 
            resources.ApplyResources(this.labelAvailableProducts, "labelAvailableProducts");
            this.tableLayoutPanelMain.SetColumnSpan(this.labelAvailableProducts, 4);
            this.labelAvailableProducts.Name = "labelAvailableProducts";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanelMain.SetColumnSpan(this.panel2, 5);
            this.panel2.Controls.Add(this.smartOptionListProducts);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            this.tableLayoutPanelMain.SetRowSpan(this.panel2, 5);
            // 
            // smartOptionListProducts
            // 
            this.smartOptionListProducts.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
            this.smartOptionListProducts.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.smartOptionListProducts, "smartOptionListProducts");
            this.smartOptionListProducts.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.node2});
            this.smartOptionListProducts.Name = "smartOptionListProducts";
            this.smartOptionListProducts.ShowLines = false;
            this.smartOptionListProducts.UIStyle = Xceed.SmartUI.UIStyle.UIStyle.Default;
            // 
            // node2
            // 
            resources.ApplyResources(this.node2, "node2");
            this.node2.ForeColor = System.Drawing.Color.MidnightBlue;
            this.node2.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.node3,
            this.node4});
            this.node2.Name = "node2";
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
            this.checkBoxNode2.Key = "Mark";
            this.checkBoxNode2.Name = "checkBoxNode2";
            // 
            // checkBoxNode3
            // 
            resources.ApplyResources(this.checkBoxNode3, "checkBoxNode3");
            this.checkBoxNode3.Key = "Mark";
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
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.winButtonBack, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.winButton1, 3, 5);
            this.tableLayoutPanel1.Controls.Add(this.winButton2, 4, 5);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // winButtonBack
            // 
            this.winButtonBack.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.winButtonBack, "winButtonBack");
            this.winButtonBack.Name = "winButtonBack";
            // 
            // winButton1
            // 
            this.winButton1.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.winButton1, "winButton1");
            this.winButton1.Name = "winButton1";
            // 
            // winButton2
            // 
            this.winButton2.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.winButton2, "winButton2");
            this.winButton2.Name = "winButton2";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 5);
            this.panel1.Controls.Add(this.smartOptionList1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.tableLayoutPanel1.SetRowSpan(this.panel1, 4);
            // 
            // smartOptionList1
            // 
            this.smartOptionList1.BackColor = System.Drawing.Color.White;
            this.smartOptionList1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.smartOptionList1, "smartOptionList1");
            this.smartOptionList1.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.node5});
            this.smartOptionList1.Name = "smartOptionList1";
            this.smartOptionList1.ShowLines = false;
            this.smartOptionList1.UIStyle = Xceed.SmartUI.UIStyle.UIStyle.Default;
            // 
            // node5
            // 
            resources.ApplyResources(this.node5, "node5");
            this.node5.ForeColor = System.Drawing.SystemColors.WindowText;
            this.node5.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.node6,
            this.node7});
            this.node5.Name = "node2";
            this.node5.Visible = false;
            // 
            // node6
            // 
            resources.ApplyResources(this.node6, "node6");
            this.node6.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode17,
            this.checkBoxNode20});
            this.node6.Name = "node3";
            // 
            // checkBoxNode17
            // 
            this.checkBoxNode17.Checked = true;
            this.checkBoxNode17.Expanded = false;
            this.checkBoxNode17.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode18,
            this.checkBoxNode19});
            this.checkBoxNode17.Name = "checkBoxNode9";
            resources.ApplyResources(this.checkBoxNode17, "checkBoxNode17");
            // 
            // checkBoxNode18
            // 
            this.checkBoxNode18.Checked = true;
            this.checkBoxNode18.Name = "checkBoxNode10";
            resources.ApplyResources(this.checkBoxNode18, "checkBoxNode18");
            // 
            // checkBoxNode19
            // 
            this.checkBoxNode19.Checked = true;
            this.checkBoxNode19.Name = "checkBoxNode11";
            resources.ApplyResources(this.checkBoxNode19, "checkBoxNode19");
            // 
            // checkBoxNode20
            // 
            this.checkBoxNode20.Checked = true;
            this.checkBoxNode20.Expanded = false;
            this.checkBoxNode20.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode21,
            this.checkBoxNode22});
            this.checkBoxNode20.Name = "checkBoxNode12";
            resources.ApplyResources(this.checkBoxNode20, "checkBoxNode20");
            // 
            // checkBoxNode21
            // 
            this.checkBoxNode21.Checked = true;
            this.checkBoxNode21.Name = "checkBoxNode13";
            resources.ApplyResources(this.checkBoxNode21, "checkBoxNode21");
            // 
            // checkBoxNode22
            // 
            this.checkBoxNode22.Checked = true;
            this.checkBoxNode22.Name = "checkBoxNode14";
            resources.ApplyResources(this.checkBoxNode22, "checkBoxNode22");
            // 
            // node7
            // 
            this.node7.Expanded = false;
            resources.ApplyResources(this.node7, "node7");
            this.node7.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this.checkBoxNode23,
            this.checkBoxNode24});
            this.node7.Name = "node4";
            // 
            // checkBoxNode23
            // 
            this.checkBoxNode23.Checked = true;
            this.checkBoxNode23.Name = "checkBoxNode15";
            resources.ApplyResources(this.checkBoxNode23, "checkBoxNode23");
            // 
            // checkBoxNode24
            // 
            this.checkBoxNode24.Checked = true;
            this.checkBoxNode24.Name = "checkBoxNode16";
            resources.ApplyResources(this.checkBoxNode24, "checkBoxNode24");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ModifyProductsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "ModifyProductsView";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.smartOptionListProducts)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.smartOptionList1)).EndInit();
            this.ResumeLayout(false);

        }
    }
       
        
}
