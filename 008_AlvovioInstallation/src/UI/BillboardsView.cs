/*
 * Shows HTML billboards in an embedded browser while the wizard installs, uninstalls or otherwise
 * changes software, with a page title chosen by Mode. InitializeView starts a background thread
 * that gathers billboards from the products to install. If there are none, it shows a built-in
 * default page; otherwise runBillboards cycles through them until an install or uninstall
 * completion event sets the completed flag. Every page change is posted to the UI thread with
 * BeginInvoke, and the matching background image is written as back.bmp in the local repository
 * folder, which the Navigated handler then sets as the body background. Links open through a
 * MouseUp handler because new browser windows are cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Properties;
using Alvovio.Installation.Xml;
using Xceed.Editors;

namespace Alvovio.Installation.UI
{
    public class BillboardsView : BaseView, IView
    {
        /// <summary>
        /// Local repository folder where back.bmp is written; it is set on the background thread
        /// and read by the UI-thread Navigated handler.
        /// </summary>
        private string downloadLocation;
        /// <summary>
        /// Set by either completion event; runBillboards checks it only before each full pass over
        /// the list, so the current pass always finishes first.
        /// </summary>
        private bool completed;
        private Image backImage;
        private ViewMode _mode;
        private string _title;
        /// <summary>
        /// Runs getBillboards; InitializeView creates and starts it and CleanupView aborts it, so
        /// CleanupView relies on InitializeView having run first.
        /// </summary>
        private Thread billboardThread;

        private IContainer components;
        private WinButton winButtonNext;
        private WinButton winButtonCancel;
        private TableLayoutPanel tableLayoutPanelMain;
        private WinButton winButtonBack;
        private Label label1;
        private Panel panel1;
        private WebBrowser webBrowserBillboards;

        /// <summary>
        /// Null until Mode is first set.
        /// </summary>
        public override string PageTitle
        {
            get
            {
                return _title;
            }
        }

        public override string HelpText
        {
            get
            {
                return string.Empty;
            }
        }

        public ViewMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // A mode not listed here is still stored, but the previous title stays in place.
                switch (value)
                {
                    case ViewMode.Install:
                        _title = UIStrings.Installing_Software;
                        break;
                    case ViewMode.InstallUpdates:
                        _title = UIStrings.Installing_Updates;
                        break;
                    case ViewMode.Uninstall:
                        _title = UIStrings.Uninstalling_Software;
                        break;
                    case ViewMode.Repair:
                        _title = UIStrings.Repairing_Software;
                        break;
                    case ViewMode.Modify:
                        _title = UIStrings.Modifying_Software;
                        break;
                    case ViewMode.CreatePackage:
                        _title = UIStrings.Building_Install_Package;
                        break;
                    case ViewMode.UpgradeAIM:
                        _title = UIStrings.Preparing_Upgrade_AIM;
                        break;
                    case ViewMode.UpdatePl:
                        _title = UIStrings.Updating_Pl;
                        break;
                    case ViewMode.Configure:
                        _title = UIStrings.Configure_Software;
                        break;
                    case ViewMode.HotFixes:
                        _title = UIStrings.Installing_Hotfix;
                        break;
                }
                _mode = value;
            }
        }

        public BillboardsView()
        {
            InitializeComponent();
            // Both completion events route to the same handler; the uninstall event's arguments
            // still fit its EventArgs parameter.
            SimWizardContext.Current.InstallManager.InstallSessionsCompleteEvent += new EventHandler<ProgressEventArgs>(InstallComplete);
            SimWizardContext.Current.UninstallManager.UninstallCompleteEvent += new EventHandler<UninstallProgressEventArgs>(InstallComplete);
            webBrowserBillboards.Navigated += new WebBrowserNavigatedEventHandler(webBrowserBillboards_Navigated);
            webBrowserBillboards.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowserBillboards_DocumentCompleted);
            webBrowserBillboards.NewWindow += new CancelEventHandler(webBrowserBillboards_NewWindow);
        }

        public override void InitializeView()
        {
            winButtonCancel.Enabled = true;
            this.ParentForm.AcceptButton = winButtonNext;
            this.ParentForm.CancelButton = winButtonCancel;
            // Billboard work runs off the UI thread because it sleeps between polls; the thread
            // gets the installer culture so the UIStrings it reads match the rest of the wizard.
            billboardThread = new Thread(new ThreadStart(getBillboards));
            billboardThread.CurrentCulture = EnvironmentInfo.Culture;
            billboardThread.CurrentUICulture = EnvironmentInfo.Culture;
            billboardThread.Start();
        }

        public override void CleanupView()
        {
            // Both billboard loops catch ThreadAbortException, so aborting here ends them without
            // an error.
            billboardThread.Abort();
            base.CleanupView();
        }

        private void InstallComplete(object sender, EventArgs e)
        {
            completed = true;
        }

        private void winButtonNext_Click(object sender, EventArgs e)
        {
        }

        private void winButtonCancel_Click(object sender, EventArgs e)
        {
            NavigateWizard(WizardStepEventArgs.Cancel);
        }

        internal void getBillboards()
        {
            try
            {
                List<BillboardInfo> billboards = new List<BillboardInfo>();
                int displayInterval = 0;
                // A product with a positive BillboardDisplayInterval sets the interval for its own
                // billboards and carries it forward: with products A=5, B=0 and C=8, their
                // billboards get 5, 5 and 8 seconds, and billboards before the first positive
                // value get 0.
                foreach (Product p in SimWizardContext.Current.InstallManager.ComponentsToInstall)
                {
                    if (p.BillboardDisplayInterval > 0)
                        displayInterval = p.BillboardDisplayInterval;

                    foreach (Billboard bill in p.Billboards)
                    {
                        BillboardInfo bi = new BillboardInfo(bill, displayInterval);
                        billboards.Add(bi);
                    }
                }

                if (billboards.Count > 0)
                {
                    runBillboards(billboards, true);
                }
                else
                {
                    this.downloadLocation = SimApplicationContext.Current.ProductListingManager.LocalRepositoryPath;
                    // With no billboards, the built-in BILLBOARD_1 resource becomes back.bmp; a
                    // failed save is logged and the default page is still shown.
                    this.backImage = Alvovio.Installation.Properties.Resources.BILLBOARD_1;
                    try
                    {
                        if (this.backImage != null)
                            this.backImage.Save(downloadLocation + @"\back.bmp", ImageFormat.Bmp);
                    }
                    catch (Exception e)
                    {
                        LogActivity.ReportException("Unable run Billboards.", e);
                    }

                    // The text block sits at a fixed position over the background image and
                    // scrolls if the localized text overflows its box.
                    string html =
                        "<html>\r\n" +
                        "<head>\r\n" +
                        "\r\n" +
                        "\t<style>\r\n" +
                        "\t\t#text\r\n" +
                        "\t\t{\r\n" +
                        "\t\t\tposition:absolute;\r\n" +
                        "\t\t\tleft:290px;\r\n" +
                        "\t\t\ttop:41px;\r\n" +
                        "\t\t\tfont-size:14pt;\r\n" +
                        "\t\t\tletter-spacing: 1px;\r\n" +
                        "\t\t\tfont-family:arial,tahoma,verdana;\r\n" +
                        "\t\t\twidth: 387px;\r\n" +
                        "\t\t\theight: 288px;\r\n" +
                        "\t\t\tpadding: 20px;\r\n" +
                        "\t\t\tcolor:#333;\r\n" +
                        "\t\t\toverflow:auto;\r\n" +
                        "\t\t}\r\n" +
                        "\t</style>\r\n" +
                        "</head>\r\n" +
                        "<body>\r\n" +
                        "\t<div id=\"text\">" + 
                        UIStrings.Default_Billboard_Text  +
                        "<br/><a href=\"https://www.vendor.example/policies/eulas/\" target=\"_blank\">"
                        + UIStrings.ThirdPartyLegalNotice
                        + "</a></div>\r\n" +
                        "</body>\r\n" +
                        "</html>";
                    // BeginInvoke needs a created handle, as in runBillboards.
                    if (this.Created)
                    {
                        // Setting DocumentText on the UI thread triggers a navigation, so the
                        // Navigated handler applies back.bmp afterwards; when the handle is not
                        // yet created, the default page is never shown and is not retried.
                        this.BeginInvoke(
                        (MethodInvoker)delegate
                        {
                            webBrowserBillboards.DocumentText = html;
                        });
                    }
                }
            }
            catch (ThreadAbortException)
            {
                //we aborted
            }
        }

        /// <summary>
        /// Shows each billboard for its DisplayInterval seconds, polling every 2 seconds, and with
        /// loop true repeats the whole list until completed is set.
        /// </summary>
        internal void runBillboards(List<BillboardInfo> billboards, bool loop)
        {
            bool running = true;

            downloadLocation = SimApplicationContext.Current.ProductListingManager.LocalRepositoryPath;
            try
            {
                while (running && !completed)
                {
                    foreach (BillboardInfo bill in billboards)
                    {
                        // For a 10-second interval, the inner loop polls at about 0, 2, 4, 6 and 8
                        // seconds, posting the page once and then just waiting; an interval of 0
                        // skips the billboard because the loop never runs.
                        DateTime goal = DateTime.Now.Add(new TimeSpan(0, 0, bill.DisplayInterval));
                        bool entered = false;
                        while (DateTime.Now < goal)
                        {
                            // entered is set inside the posted delegate, so it changes only once
                            // the UI thread has run it; if the image save throws, it stays false
                            // and the page is posted again at the next poll.
                            if (!entered && this.Created)
                            {
                                this.BeginInvoke(
                                (MethodInvoker)delegate
                                {
                                    webBrowserBillboards.DocumentText = bill.Billboard.Html.ToString();
                                    string billImage = bill.Billboard.BackgroundImage;
                                    // The skin image is looked up without its extension, cut at
                                    // the first dot: "promo.main.png" becomes "promo", while a
                                    // name starting with a dot is used as is.
                                    int firstDot = billImage.IndexOf(".");
                                    if (firstDot > 0)
                                        billImage = billImage.Substring(0, firstDot);
                                    this.backImage = SimSkin.Current.GetBillboardImage(billImage);
                                    try
                                    {

                                        if (this.backImage != null)
                                            this.backImage.Save(downloadLocation + @"\back.bmp", ImageFormat.Bmp);
                                        entered = true;
                                    }
                                    catch (Exception e)
                                    {
                                        LogActivity.ReportException("Unable run Billboards.", e);
                                    }
                                });
                            }
                            Thread.Sleep(2000);
                        }
                    }
                    // With loop false the method returns after one pass; the 2-second pause runs
                    // after every pass either way.
                    running = loop;
                    Thread.Sleep(2000);
                }
            }
            catch (ThreadAbortException)
            {
                //we got aborted
            }

        }


        /// <summary>
        /// Pairs a billboard with its display time in seconds, as resolved in getBillboards.
        /// </summary>
        internal class BillboardInfo
        {
            private Billboard _billboard;
            private int _displayInterval;

            public BillboardInfo(Billboard b, int di)
            {
                this._billboard = b;
                this._displayInterval = di;
            }

            public Billboard Billboard
            {
                get
                {
                    return this._billboard;
                }
            }

            public int DisplayInterval
            {
                get
                {
                    return this._displayInterval;
                }
            }
        }

        private void webBrowserBillboards_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser wb = sender as WebBrowser;
            if (wb == null || wb.Document == null)
            {
                return;
            }

            // Only anchor elements get the MouseUp handler, which takes over link opening since
            // new windows are cancelled.
            foreach (HtmlElement h in wb.Document.All)
            {
                if (h.TagName.ToUpper() != "A")
                {
                    continue;
                }

                h.MouseUp += new HtmlElementEventHandler(webBrowserBillboards_MouseUp);
            }
        }

        private static void webBrowserBillboards_NewWindow(object sender, CancelEventArgs e)
        {
            // Cancelling stops links such as target="_blank" from opening a browser window; the
            // anchor MouseUp handler launches them instead.
            e.Cancel = true;
        }

        private static void webBrowserBillboards_MouseUp(object sender, HtmlElementEventArgs e)
        {
            Regex r = new Regex("href=\\\"(.+?)\\\"");
            HtmlElement element = sender as HtmlElement;
            if (element == null)
            {
                return;
            }

            try
            {
                // Only the first quoted href in the element's markup is used; a relative or
                // non-http(s) target returns without launching anything, and any other failure is
                // logged.
                Group matches = r.Match(element.OuterHtml).Groups[1];
                Uri target;
                if (!Uri.TryCreate(matches.Value, UriKind.Absolute, out target)
                    || (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps))
                {
                    return;
                }
                // Process.Start hands the URL to the shell, which opens it with the default
                // handler.
                Process.Start(target.AbsoluteUri);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Unable to run href page.", ex);
            }
        }

        /// <summary>
        /// Runs after every document load, including each DocumentText change; the style is applied
        /// on a later UI-thread turn through BeginInvoke.
        /// </summary>
        private void webBrowserBillboards_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (this.Created)
            {
                this.BeginInvoke(
                    (MethodInvoker)delegate
                    {
                        string backImageLocation = this.downloadLocation.Replace(@"\", @"\\") + "back.bmp";
                        backImageLocation = "file:///" + backImageLocation;
                        webBrowserBillboards.Document.Body.Style = "background-image:url(" + backImageLocation + "); background-repeat:no-repeat;";
                    });
            }
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            // Centres the browser in the panel on every paint: an 800x400 panel with a 700x350
            // browser gives location (50, 25), and a browser larger than the panel gets negative
            // offsets.
            int xOffset = this.panel1.Width - this.webBrowserBillboards.Width;
            int yOffset = this.panel1.Height - this.webBrowserBillboards.Height;
            this.webBrowserBillboards.Location =
                new System.Drawing.Point(xOffset / 2, yOffset / 2);
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on explicit disposal, not when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: Back, Next and Cancel sit in row 4, columns 2 to 4, and the panel
        /// holding the browser spans five columns and three rows from row 1. Text, sizes and
        /// positions come from the form's resources, and the browser's context menu, shortcuts and
        /// scroll bars are turned off.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BillboardsView));
            this.winButtonNext = new WinButton();
            this.winButtonCancel = new WinButton();
            this.tableLayoutPanelMain = new TableLayoutPanel();
            this.winButtonBack = new WinButton();
            this.label1 = new Label();
            this.panel1 = new Panel();
            this.webBrowserBillboards = new WebBrowser();
            this.tableLayoutPanelMain.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // winButtonNext
            // 
            resources.ApplyResources(this.winButtonNext, "winButtonNext");
            this.winButtonNext.BackColor = SystemColors.ButtonFace;
            this.winButtonNext.Name = "winButtonNext";
            this.winButtonNext.Click += new EventHandler(this.winButtonNext_Click);
            // 
            // winButtonCancel
            // 
            resources.ApplyResources(this.winButtonCancel, "winButtonCancel");
            this.winButtonCancel.BackColor = SystemColors.ButtonFace;
            this.winButtonCancel.Name = "winButtonCancel";
            this.winButtonCancel.Click += new EventHandler(this.winButtonCancel_Click);
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(this.tableLayoutPanelMain, "tableLayoutPanelMain");
            this.tableLayoutPanelMain.Controls.Add(this.winButtonBack, 2, 4);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonNext, 3, 4);
            this.tableLayoutPanelMain.Controls.Add(this.winButtonCancel, 4, 4);
            this.tableLayoutPanelMain.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanelMain.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            // 
            // winButtonBack
            // 
            resources.ApplyResources(this.winButtonBack, "winButtonBack");
            this.winButtonBack.BackColor = SystemColors.ButtonFace;
            this.winButtonBack.Name = "winButtonBack";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            this.tableLayoutPanelMain.SetColumnSpan(this.panel1, 5);
            this.panel1.Controls.Add(this.webBrowserBillboards);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.tableLayoutPanelMain.SetRowSpan(this.panel1, 3);
            this.panel1.Paint += new PaintEventHandler(this.panel1_Paint);
            // 
            // webBrowserBillboards
            // 
            resources.ApplyResources(this.webBrowserBillboards, "webBrowserBillboards");
            this.webBrowserBillboards.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserBillboards.MinimumSize = new Size(20, 20);
            this.webBrowserBillboards.Name = "webBrowserBillboards";
            this.webBrowserBillboards.ScrollBarsEnabled = false;
            this.webBrowserBillboards.WebBrowserShortcutsEnabled = false;
            // 
            // BillboardsView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelMain);
            this.Name = "BillboardsView";
            this.tableLayoutPanelMain.ResumeLayout(false);
            this.tableLayoutPanelMain.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
