/*
 * Shows the license agreements for the components queued for install in an embedded browser, and
 * lets the user move on only after ticking an accept box. The constructor subscribes to the
 * install manager's component collection, so any change to the selection unchecks the box.
 * InitializeView loads an empty HTML page into the browser, and the DocumentCompleted handler then
 * fills its body from the current component list. The handlers on the accept box keep the Next
 * button's enabled state matched to it, and Back, Next and Cancel all go through NavigateWizard.
 */
using System.Windows.Forms.Integration;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Alvovio.Installation.Context.WizardProcess;
using Xceed.Editors;
using System.Text;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.UI
{
	public class EulaAcceptView : BaseView, IView
	{
		#region Private Member Variables

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        private Xceed.Editors.WinCheckBox winCheckBoxAcceptEULA;
        private Xceed.Editors.WinButton winButtonBack;
        private Xceed.Editors.WinButton winButtonNext;
        private Xceed.Editors.WinButton winButtonCancel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.WebBrowser webBrowser1;
		
        /// <summary>
        /// One base agreement and the products that share it. Products is keyed by install GUID, so
        /// a component listed twice is shown once.
        /// </summary>
        private class EulaContent
        {
            public Dictionary<Guid, string> Products;
            public string BaseEulaText;
            public List<EulaAddendumContent> AddendumContent;

            public EulaContent()
            {
                this.Products = new Dictionary<Guid, string>();
                this.AddendumContent = new List<EulaAddendumContent>();
            }
        }

        /// <summary>
        /// An addendum tied to the name of the product that brings it.
        /// </summary>
        private class EulaAddendumContent
        {
            public string ProductName;
            public string AddendumText;
        }

		#endregion Private Member Variables

        #region Public Properties

        public override string PageTitle
        {
            get
            {
                return UIStrings.Brareza_EULA;
            }
        }

        public override string HelpText
        {
            get
            {
                return UIStrings.EULA_HelpText;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public override void InitializeView()
        {
            // Enter triggers Next and Esc triggers Cancel on the hosting form.
            this.ParentForm.AcceptButton = this.winButtonNext;
            this.ParentForm.CancelButton = this.winButtonCancel;


            if (SimWizardContext.Current.CurrentWizardMode == WizardMode.CriticalUpdate || SimWizardContext.Current.CurrentWizardMode == WizardMode.CriticalSIMUpdate)
            {
                this.winButtonBack.Enabled = false; // Disable the back in case of run critical update
                this.winButtonBack.Hide();
            }
            else
            {
                this.winButtonBack.Enabled = true;
            }

            // Next follows the checkbox state, so coming back to the page with the box still
            // ticked leaves Next usable.
            if (!this.winCheckBoxAcceptEULA.Checked)
                this.winButtonNext.Enabled = false;
            else
                this.winButtonNext.Enabled = true;

            // Loading this page raises DocumentCompleted, which writes the agreements into the
            // empty body, so each call to InitializeView rebuilds the text from the current
            // component list.
            webBrowser1.DocumentText = "<html>\r\n    <head>\r\n        <title>EULA</title>\r\n        <style>\r\n            body{ font-family: arial; font-size:12px; }\r\n        </style>\r\n    </head>\r\n    <body>\r\n    </body>\r\n</html>";

            base.InitializeView();
        }

        #endregion Public Methods

        #region Protected and Private Methods
		
        #region Ctor + init
        
        private void ComponentsToInstall_CollectionChanged(object sender, EventArgs e)
        {
            // The user must accept again after the selection changes; unchecking raises
            // CheckedChanged, which disables Next.
            this.winCheckBoxAcceptEULA.Checked = false;
        }
        
        public EulaAcceptView()
		{
			InitializeComponent();
           
            SimWizardContext.Current.InstallManager.ComponentsToInstall.CollectionChanged += new EventHandler(ComponentsToInstall_CollectionChanged);
			webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);
			webBrowser1.PreviewKeyDown += new PreviewKeyDownEventHandler(webBrowser1_PreviewKeyDown);
		}

		#endregion Ctor + init

		#region WebBrowser Event Handlers

		/// <summary>
		/// Browser shortcuts are switched off while F5 or F is pressed and switched back on for any
		/// other key.
		/// </summary>
		private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.F5)
			{
				this.webBrowser1.WebBrowserShortcutsEnabled = false;
			}
			else if (e.KeyCode == Keys.F)
			{
				this.webBrowser1.WebBrowserShortcutsEnabled = false;
			}
			else
			{
				webBrowser1.WebBrowserShortcutsEnabled = true;
			}

		}
  
		#endregion WebBrowser Event Handlers

		#region Trade Compliance Manager Event Handlers

		private void TradeComplianceManager_VerificationStartEvent(object sender, ProgressEventArgs e)
		{
			// Invoke needs a window handle, so the update is skipped until the control is created;
			// the lambda then runs on the control's UI thread.
			if (this.Created)
			{
				this.Invoke(new MethodInvoker(() =>
				{
					this.winButtonBack.Enabled = false;
					this.winButtonNext.Enabled = false;
				}));
			}
		}

		private void TradeComplianceManager_VerificationCompleteEvent(object sender, ProgressEventArgs e)
		{
			if (this.Created)
			{
				this.Invoke(new MethodInvoker(() =>
				{
					this.winButtonBack.Enabled = true;
					this.winButtonNext.Enabled = true;
				}));
			}
		}

		private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
            // Groups components by base agreement definition name. For example, if A and B share
            // definition "X" and C uses "Y", there are two entries: X lists A and B, and Y lists
            // C.
            Dictionary<string, EulaContent> Eulas = new Dictionary<string,EulaContent>();

            foreach (Alvovio.Installation.Xml.Product comp in SimWizardContext.Current.InstallManager.ComponentsToInstall)
            {
                EulaContent eulaContent;
                if (!Eulas.ContainsKey(comp.Eula.BaseEula.DefinitionName))
                {
                    eulaContent = new EulaContent();
                    Eulas.Add(comp.Eula.BaseEula.DefinitionName, eulaContent);
                }
                else
                {
                    eulaContent = Eulas[comp.Eula.BaseEula.DefinitionName];
                }

                // A product already seen by GUID is skipped, which keeps its addendum from being
                // added twice.
                if (!eulaContent.Products.ContainsKey(comp.ProductInstallGuid))
                {
                    eulaContent.Products.Add(comp.ProductInstallGuid, comp.Name);
                    // Each new product under the same definition overwrites the stored text, so
                    // the text from the last one added is kept.
                    eulaContent.BaseEulaText = comp.Eula.BaseEula.Text;

                    // Only products with non-empty addendum text get an addendum section.
                    if (!string.IsNullOrEmpty(comp.Eula.AddendumText))
                    {
                        EulaAddendumContent eulaAddendumContent = new EulaAddendumContent();
                        eulaAddendumContent.ProductName = comp.Name;
                        eulaAddendumContent.AddendumText = comp.Eula.AddendumText;
                        eulaContent.AddendumContent.Add(eulaAddendumContent);
                    }
                }
            }

            // The header goes first, above the product lists and the agreement texts.
            HtmlElement beginDiv = webBrowser1.Document.CreateElement("div");

            StringBuilder begin = new StringBuilder();
            begin.Append("<b>");
            begin.Append(UIStrings.EULA_Header);
            begin.Append("</b><br/>");

            beginDiv.InnerHtml = begin.ToString();
            webBrowser1.Document.Body.AppendChild(beginDiv);

            // First pass: one bold heading and a bulleted product list per agreement, numbered
            // from 1.
            int i = 1;
            foreach (EulaContent Eula in Eulas.Values)
            {
                string EulaName = String.Format("{0} {1}", UIStrings.EULA_LicenseAgreement, i);

                HtmlElement productList = webBrowser1.Document.CreateElement("div");

                StringBuilder newProduct = new StringBuilder();
                newProduct.Append("<b>");
                newProduct.Append(String.Format(UIStrings.EULA_Products_BaseEula_GlueText, EulaName));
                newProduct.Append("</b><br/>");
                newProduct.Append("<ul>");

                foreach (string PackageName in Eula.Products.Values)
                {
                    newProduct.Append("<li>");
                    newProduct.Append(PackageName);
                    newProduct.Append("</li>");
                }

                newProduct.Append("</ul>");
                productList.InnerHtml = newProduct.ToString();
                webBrowser1.Document.Body.AppendChild(productList);

                i++;
            }

            // Numbering restarts so that each agreement text carries the same number as its
            // product list in the first pass; both loops walk Eulas.Values in the same order.
            i = 1;
            foreach (EulaContent Eula in Eulas.Values)
            {
                string EulaName = String.Format("{0} {1}", UIStrings.EULA_LicenseAgreement, i);

                HtmlElement eulaContent = webBrowser1.Document.CreateElement("div");

                HtmlElement anchorPoint = webBrowser1.Document.CreateElement("div");

                StringBuilder anchor = new StringBuilder();
                // The anchor id is the agreement number, and the base text that follows is
                // inserted as markup, not as escaped text.
                anchor.Append("<a id=\"" + i + "\"></a>");
                anchor.Append("<b>--------- ");
                anchor.Append(String.Format(UIStrings.EULA_Begin, EulaName));
                anchor.Append(" ---------</b><br/>");
                anchor.Append(Eula.BaseEulaText);

                anchorPoint.InnerHtml = anchor.ToString();
                eulaContent.AppendChild(anchorPoint);

                // Each addendum gets a bold caption with its product name, followed by its text
                // inserted as markup, inside the same agreement block.
                foreach (EulaAddendumContent AddendumContent in Eula.AddendumContent)
                {
                    HtmlElement AddendumProductName = webBrowser1.Document.CreateElement("div");

                    StringBuilder AddendumProductNameHTML = new StringBuilder();
                    AddendumProductNameHTML.Append("<b>");
                    AddendumProductNameHTML.Append(UIStrings.EULA_Product_Addendum_GlueText);
                    AddendumProductNameHTML.Append("</b><br/><br/>");
                    AddendumProductNameHTML.Append("<ul><li>");
                    AddendumProductNameHTML.Append(AddendumContent.ProductName);
                    AddendumProductNameHTML.Append("</li></ul>");
                    AddendumProductNameHTML.Append("<br/>");
                    AddendumProductName.InnerHtml = AddendumProductNameHTML.ToString();
                    eulaContent.AppendChild(AddendumProductName);

                    HtmlElement AddendumDiv = webBrowser1.Document.CreateElement("div");
                    AddendumDiv.InnerHtml = AddendumContent.AddendumText;
                    eulaContent.AppendChild(AddendumDiv);
                }

                // Closing marker that names the same agreement as the opening one.
                HtmlElement endEula = webBrowser1.Document.CreateElement("div");

                StringBuilder end = new StringBuilder();
                end.Append("<br/><b>--------- ");
                end.Append(String.Format(UIStrings.EULA_End, EulaName));
                end.Append(" ---------</b><br/><br/>");

                endEula.InnerHtml = end.ToString();
                eulaContent.AppendChild(endEula);

                webBrowser1.Document.Body.AppendChild(eulaContent);

                i++;
            }

			// Gives the generated document keyboard focus.
			webBrowser1.Document.Focus();
		}

		#endregion WebBrowser Event Handlers
		
		#region Component UI Event Handlers

		#region Back/Next/Cancel Buttons

		private void winButtonBack_Click(object sender, EventArgs e)
		{
			this.NavigateWizard(WizardStepEventArgs.Back);
		}

		private void winButtonNext_Click(object sender, EventArgs e)
		{
			// Navigation happens only while Next is enabled, which is only while the accept box is
			// ticked.
			if (this.winButtonNext.Enabled)
			{
				this.NavigateWizard(WizardStepEventArgs.Next);
			}
		}

		private void winButtonCancel_Click(object sender, EventArgs e)
		{
			// If the Cancel button's DialogResult is Cancel, clicking it would close the form.
			// Resetting both the button and the form to None keeps the form open, so the wizard
			// handles the cancel through NavigateWizard.
			if (this.winButtonCancel.DialogResult == DialogResult.Cancel)
			{
				this.winButtonCancel.DialogResult = DialogResult.None;
				this.ParentForm.DialogResult = DialogResult.None;
			}
			this.NavigateWizard(WizardStepEventArgs.Cancel);
		}
		
        #endregion Back/Next/Cancel Buttons
        		
		#region EULA CheckBox

		/// <summary>
		/// Click and CheckedChanged apply the same mapping: ticked enables Next and unticked
		/// disables it.
		/// </summary>
		private void winCheckBoxAcceptEULA_Click(object sender, EventArgs e)
		{
			if (this.winCheckBoxAcceptEULA.Checked)
			{
				this.winButtonNext.Enabled = true;
			}
			else
			{
				this.winButtonNext.Enabled = false;
			}
		}

		/// <summary>
		/// Also fires when the box is unchecked from code, as the component collection handler
		/// does.
		/// </summary>
		private void winCheckBoxAcceptEULA_CheckedChanged(object sender, EventArgs e)
		{
			if (this.winCheckBoxAcceptEULA.Checked)
			{
				this.winButtonNext.Enabled = true;
			}
			else
			{
				this.winButtonNext.Enabled = false;
			}
		}
		
		#endregion EULA CheckBox
		
		#endregion Component UI Event Handlers

		#region Component Designer generated code
		
		/// <summary>
		/// Disposes designer-held components, then the base view.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
		}

        /// <summary>
        /// Layout: the browser sits in a bordered panel in row 0 spanning four columns, the accept
        /// box is in row 1, and Back, Next and Cancel fill columns 1 to 3 of row 2. The browser's
        /// context menu is turned off.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EulaAcceptView));
			this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
			this.winCheckBoxAcceptEULA = new Xceed.Editors.WinCheckBox();
			this.winButtonBack = new Xceed.Editors.WinButton();
			this.winButtonNext = new Xceed.Editors.WinButton();
			this.winButtonCancel = new Xceed.Editors.WinButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.tableLayoutPanelMain.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelMain
			// 
			resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
			this.tableLayoutPanelMain.Controls.Add(this.winCheckBoxAcceptEULA, 0, 1);
			this.tableLayoutPanelMain.Controls.Add(this.winButtonBack, 1, 2);
			this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 2, 2);
			this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 3, 2);
			this.tableLayoutPanelMain.Controls.Add(this.panel1, 0, 0);
			this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
			// 
			// winCheckBoxAcceptEULA
			// 
			this.winCheckBoxAcceptEULA.Checked = false;
			this.winCheckBoxAcceptEULA.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.winCheckBoxAcceptEULA.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			resources.ApplyResources(this.winCheckBoxAcceptEULA, "winCheckBoxAcceptEULA");
			this.winCheckBoxAcceptEULA.Name = "winCheckBoxAcceptEULA";
			this.winCheckBoxAcceptEULA.Click += new System.EventHandler(this.winCheckBoxAcceptEULA_Click);
			this.winCheckBoxAcceptEULA.CheckedChanged += new System.EventHandler(this.winCheckBoxAcceptEULA_CheckedChanged);
			// 
			// winButtonBack
			// 
			this.winButtonBack.BackColor = System.Drawing.SystemColors.ButtonFace;
			resources.ApplyResources(this.winButtonBack, "winButtonBack");
			this.winButtonBack.Name = "winButtonBack";
			this.winButtonBack.Click += new System.EventHandler(this.winButtonBack_Click);
			// 
			// winButtonNext
			// 
			this.winButtonNext.BackColor = System.Drawing.SystemColors.ButtonFace;
			resources.ApplyResources(this.winButtonNext, "winButtonNext");
			this.winButtonNext.Name = "winButtonNext";
			this.winButtonNext.Click += new System.EventHandler(this.winButtonNext_Click);
			// 
			// winButtonCancel
			// 
			this.winButtonCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
			resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
			this.winButtonCancel.Name = "winButtonCancel";
			this.winButtonCancel.Click += new System.EventHandler(this.winButtonCancel_Click);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tableLayoutPanelMain.SetColumnSpan(this.panel1, 4);
			this.panel1.Controls.Add(this.webBrowser1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// webBrowser1
			// 
			resources.ApplyResources(this.webBrowser1, "webBrowser1");
			this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			// 
			// EulaAcceptView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanelMain);
			this.Name = "EulaAcceptView";
			this.tableLayoutPanelMain.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		#endregion Component Designer generated code
        #endregion Protected and Private Methods
	}
}
