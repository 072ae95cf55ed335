/*
 * Shows the computer's local fixed drives, found through a WMI query, as a checkable list so the
 * user can choose where to install. Each drive with at least 15 GiB free is enabled, and one of
 * them is pre-checked: the drive holding the configured install path, or else the drive with the
 * most free space. InitializeView clears the per-drive path map and rebuilds the list through
 * PopulateView, which reads drive data from GetDiskSpaceInformation. The check and folder-button
 * handlers then update the shared _selectedInstallLocation, the path label and the Next button. On
 * Next, a changed path is written to the registry and the config, and the package repository path
 * is set before the wizard moves on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Windows.Forms;
using Alvovio.Installation.UI.Controls;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Xceed.Editors;
using ListView = Alvovio.Installation.UI.Controls.ListView;
using System.IO;

namespace Alvovio.Installation.UI
{
    internal class InstallLocationView : BaseView, IView
    {
        /// <summary>
        /// Path that Next will save. PopulateView's pre-selection, the folder browser and the check
        /// handler each set it, and it stays null until one of them does.
        /// </summary>
        string _selectedInstallLocation = null;

        private System.ComponentModel.IContainer components = null;

        #region View Control variables
        private TableLayoutPanel tableLayoutPanelMain;
        private WinButton winButtonBack;
        private WinButton winButtonNext;
        private ListView SelectInstallDriveView;
        private Label labelAvailableDrive;
        private WinButton winButtonCancel;
        private Label lblSelectedInstallPath;
        private Label lblPath;        
        #endregion

        #region InstallView Properties
        public override string PageTitle
        {
            get
            {
                return UIStrings.Install_Location_View;
            }
        }
        public override string HelpText
        {
            get
            {
                return UIStrings.Install_Location_HelpText;
            }
        }
        #endregion

        #region (API)
        /// <summary>
        /// Provides a new View re-initialize according to its previous state change.
        /// Also, you can be notified by the controller when your view is about to become
        /// be visible, to do whatever you require before this occurs.
        /// </summary>
        public override void InitializeView()
        {

            // Enter then triggers Next and Esc triggers Cancel while this view is shown.
            ParentForm.AcceptButton = winButtonNext;
            ParentForm.CancelButton = winButtonCancel;
            labelAvailableDrive.Text = UIStrings.AvailableDrive;

            Focus();
            base.InitializeView();
            // PopulateView turns Next back on only in the branch where the configured install path
            // lies on a drive with enough space.
            winButtonNext.Enabled = false;

            // Dropped so that paths stored for items from an earlier visit do not survive the
            // rebuild.
            userSelectedPaths.Clear();
            PopulateView();
        }

        /// <summary>
        /// Maps each list item's key to the path used when that drive is checked. It starts as the
        /// drive root, or as the configured path for the matching drive, and the folder browser
        /// overwrites it.
        /// </summary>
        private Dictionary<Guid, string> userSelectedPaths = new Dictionary<Guid, string>();

        /// <summary>
        /// Appended to the chosen location to form the repository folder, e.g. "D:\Sim" becomes
        /// "D:\Sim\Installs\".
        /// </summary>
        private const string PackageFolderStructure = @"\Installs\";

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public InstallLocationView()
        {
            InitializeComponent();

            SelectInstallDriveView.SelectedItemColor = SimSkin.Current.SelectedProductColor;

            SelectInstallDriveView.ListColumns.Add(new ListColumn(UIStrings.Disk, UIStrings.TooltipDisk, new ListColumnStyle(SizeType.Percent, 100), new ItemComparer("Disk")));
            SelectInstallDriveView.ListColumns.Add(new ListColumn(UIStrings.Used_Space, UIStrings.TooltipUsedSpace, new ListColumnStyle(SizeType.Absolute, 140), new ItemComparer("UsedSpace")));
            SelectInstallDriveView.ListColumns.Add(new ListColumn(UIStrings.Free_Space, UIStrings.TooltipFreeSpace, new ListColumnStyle(SizeType.Absolute, 150), new ItemComparer("FreeSpace")));
            // These sort settings run after InitializeComponent, so they replace the designer's
            // "Name"/Descending values.
            SelectInstallDriveView.CurrentSortBy = UIStrings.Disk;
            SelectInstallDriveView.CurrentSortOrder = SortOrder.Ascending;
            SelectInstallDriveView.Enabled = true;

        }

        private void PopulateView()
        {
            // force the populate method to run on the UI thread because
            // it updates a UI control and it can be started from a non-UI thread
            if (InvokeRequired)
            {
                // Re-enters this method on the UI thread and returns, so the body below never runs
                // off that thread.
                Invoke(new MethodInvoker(PopulateView));
                return;
            }

            ulong maxDiskSpace = 0;
            // 15 × 2^30 = 16,106,127,360 bytes, i.e. 15 GiB, compared against free space counted
            // in bytes.
            double minRequiredDiskSpace = 15.0 * Math.Pow(2, 30);
            bool currentDirFound = false;
            bool recommDirFound = false;
            Guid defaultSelectedItemKey = Guid.Empty;
            
            SelectInstallDriveView.ClearItems();

            List<IListViewItem> listItems = new List<IListViewItem>();

            // A first pass over all drives is needed because the recommendation below depends on
            // two things: the largest free space among qualifying drives, and whether any
            // qualifying drive holds the configured path.
            List<DiskInformation> diskStats = GetDiskSpaceInformation();
            foreach (DiskInformation diskStat in diskStats)
            {
                ulong oneDiskSpace = diskStat.freeSpace;
                if (oneDiskSpace >= minRequiredDiskSpace)
                {
                    if (oneDiskSpace >= maxDiskSpace)
                    {
                        maxDiskSpace = oneDiskSpace;
                    }
                    // The drive caption ends in a backslash, such as "C:\", so this is a prefix
                    // match of the path against the drive root. String.StartsWith(string) is
                    // case-sensitive.
                    if (SimWizardContext.Current.InstallManager.ConfigParams.InstallPath.StartsWith(diskStat.caption))
                    {
                        currentDirFound = true;
                    }
                }
            }
            foreach (DiskInformation diskStat in diskStats)
            {
                            ExpandableListViewItem item = new ExpandableListViewItem();
                            item.ItemColumn1Width = 340;
                            item.ItemColumn2Width = 140;
                            item.ItemColumn3Width = 100;

                            item.ShowCheckBox = true;
                            item.HideButtons = false;
                            item.Visible = true;
                            item.CheckChanged += new EventHandler(expandableListViewItem_CheckChanged);
                            item.Button3Clicked += new EventHandler(expandableListViewItem_Button3Clicked);

                            item.ItemDescriptionText = string.Empty;

                            // Sizes are shown in GiB with up to two decimals. For example,
                            // 53,687,091,200 bytes gives "50" and 1,610,612,736 bytes gives "1.5".
                            InstallLocationViewListItem instance = new InstallLocationViewListItem(diskStat.caption, (diskStat.freeSpace / Math.Pow(2, 30)).ToString("0.##"), (diskStat.usedSpace / Math.Pow(2, 30)).ToString("0.##"));
                            item.Item = instance;

                            item.Button1Visible = false;
                            item.Button2Visible = false;
                            item.Button3Visible = false;

                            if (diskStat.freeSpace >= minRequiredDiskSpace)
                            {
                                item.ItemEnabled = true;
                                item.Button3Enabled = true;
                                item.Button3Text = UIStrings.Select_Folder;
                                Size textSize = TextRenderer.MeasureText(item.Button3Text, Control.DefaultFont);
                                item.Button3Size = new Size(textSize.Width, 23);

                                //for recommended drive rule,
                                //1) if Sim had already been installed on a drive which has enough space, just use this drive as recommended drive.
                                //2) if not, select an available drive which has maximum free space as recommended drive.

                                item.ItemDescriptionText = UIStrings.Recommended_drive;

                                // First choice: the drive holding the configured install path. The
                                // full configured path is kept, not just the drive root, and
                                // recommDirFound ensures only the first match is taken.
                                if (SimWizardContext.Current.InstallManager.ConfigParams.InstallPath.StartsWith(instance.Disk) && !recommDirFound)
                                {
                                    recommDirFound = true;
                                    defaultSelectedItemKey = item.ItemKey;
                                    winButtonNext.Enabled = true;
                                    _selectedInstallLocation = lblPath.Text = SimWizardContext.Current.InstallManager.ConfigParams.InstallPath;
                                    
                                    if (!userSelectedPaths.ContainsKey(item.ItemKey))
                                    {
                                        userSelectedPaths.Add(item.ItemKey, _selectedInstallLocation);
                                    }

                                    item.CheckBoxSelectChecked = true;
                                    item.Button3Visible = true;
                                }
                                else
                                    if (diskStat.freeSpace == maxDiskSpace && !recommDirFound && !currentDirFound)
                                    {
                                        recommDirFound = true;
                                        defaultSelectedItemKey = item.ItemKey;
                                        _selectedInstallLocation = lblPath.Text = instance.Disk;

                                        if (!userSelectedPaths.ContainsKey(item.ItemKey))
                                        {
                                            userSelectedPaths.Add(item.ItemKey, _selectedInstallLocation);
                                        }

                                        item.CheckBoxSelectChecked = true;
                                        item.Button3Visible = true;
                                    }

                            }
                            else
                            {
                                // Drives under the threshold are still listed and still get a map
                                // entry, but they are disabled and carry a warning.
                                item.ItemEnabled = false;
                                item.ShowWarning = true;
                                item.WarningTitleText = UIStrings.Minimum_Disk_required;
                                item.WarningIconType = WarningIconType.Warning;
                                item.WarningText = UIStrings.Diskspace_Warning;
                            }

                            item.ItemColumn1Text = instance.Disk;
                            item.ItemColumn2Text = instance.UsedSpace + UIStrings.Unit;
                            item.ItemColumn3Text = instance.FreeSpace + UIStrings.Unit;
                            // Every other drive defaults to its root. The ContainsKey test keeps a
                            // path already stored by a branch above.
                            if (!userSelectedPaths.ContainsKey(item.ItemKey))
                            {
                                userSelectedPaths.Add(item.ItemKey, instance.Disk);
                            }

                            listItems.Add(item);
            }

            SelectInstallDriveView.ItemsAddRange(listItems);

            // Guid.Empty here means no drive qualified for pre-selection, for instance when no
            // drive has 15 GiB free.
            if (!defaultSelectedItemKey.Equals(Guid.Empty))
            {
                SelectInstallDriveView.SelectItem(defaultSelectedItemKey);
            }

            SelectInstallDriveView.Refresh();

            // The count includes disabled drives, so one qualifying drive plus one full drive
            // still gives the plural label.
            if (SelectInstallDriveView.Items.Count > 1)
            {
                labelAvailableDrive.Text = UIStrings.AvailableDrives;
            }
            else
            {
                labelAvailableDrive.Text = UIStrings.AvailableDrive;
            }
        }

        /// <summary>
        /// Opens a folder browser, passing the drive text from column 1 and this view's window
        /// handle. An empty or null result, such as a cancelled dialog, leaves all state untouched.
        /// A chosen folder is also stored for this item, so re-checking the drive later restores
        /// that folder instead of the root.
        /// </summary>
        void expandableListViewItem_Button3Clicked(object sender, EventArgs e)
        {
            ExpandableListViewItem item = (ExpandableListViewItem)sender;
            string path = string.Empty;

            using (BrowseForFolder browse = new BrowseForFolder())
            {
                path = browse.SelectFolder(string.Empty, item.ItemColumn1Text, Handle);
            }

            if (!string.IsNullOrEmpty(path))
            {
                _selectedInstallLocation = path;
                lblPath.Text = path;
                winButtonNext.Enabled = true;

                if (userSelectedPaths.ContainsKey(item.ItemKey))
                {
                    userSelectedPaths[item.ItemKey] = path;
                }
            }
        }

        /// <summary>
        /// Keeps at most one enabled drive checked by unchecking the other enabled items whenever
        /// one is checked. Disabled items change nothing here but still trigger the refresh.
        /// </summary>
        void expandableListViewItem_CheckChanged(object sender, EventArgs e)
        {
            ExpandableListViewItem item = (ExpandableListViewItem)sender;

            if (item.ItemEnabled)
            {
                if (item.CheckBoxSelectChecked)
                {
                    foreach (ExpandableListViewItem itm in SelectInstallDriveView.Items)
                    {
                        if (! itm.ItemKey.Equals(item.ItemKey) && itm.ItemEnabled)
                        {
                            itm.CheckBoxSelectChecked = false;
                        }
                    }
                    if (userSelectedPaths.ContainsKey(item.ItemKey))
                    {
                        // Restores the path last stored for this drive, which is its root or the
                        // folder chosen through the browser.
                        lblPath.Text = _selectedInstallLocation = userSelectedPaths[item.ItemKey];
                        winButtonNext.Enabled = true;
                    }
                    else
                    {
                        winButtonNext.Enabled = false;
                    }
                    item.Button3Visible = true;
                }
                else
                {
                    // Unchecking hides the folder button and blocks Next, but
                    // _selectedInstallLocation keeps its last value.
                    item.Button3Visible = false;
                    winButtonNext.Enabled = false;
                }
            }

            SelectInstallDriveView.Refresh();
        }


        /// <summary>
        /// Queries WMI's Win32_LogicalDisk and keeps only rows with DriveType 3. Sizes stay in
        /// bytes, and used space is the difference between total size and free space: a 100 GiB
        /// disk with 30 GiB free reports 70 GiB used.
        /// </summary>
        private List<DiskInformation> GetDiskSpaceInformation()
        {
            ulong oneDiskFreeSpace = 0, oneDiskSize = 0;
            ManagementScope mangementScope = new ManagementScope();
            if (mangementScope == null)
            {
                throw new DiskException("Exception thrown by Disk.GetDiskSpace(): cannot create new System.Management.ManagementScope object.");
            }
            ObjectQuery query = new ObjectQuery("select DriveType, FreeSpace, Caption, Size from Win32_LogicalDisk");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(mangementScope, query);
            ManagementObjectCollection collection = searcher.Get();

            List<DiskInformation> diskStats = new List<DiskInformation>();

            foreach (ManagementObject management in collection)
            {
                int driveType = Convert.ToInt32(management["DriveType"]);
                if (driveType.Equals(3))//indicating local drive
                {
                    DiskInformation diskStat = new DiskInformation();
                    oneDiskFreeSpace = Convert.ToUInt64(management["FreeSpace"]);
                    oneDiskSize = Convert.ToUInt64(management["Size"]);

                    diskStat.freeSpace = oneDiskFreeSpace;
                    diskStat.usedSpace = oneDiskSize - oneDiskFreeSpace;
                    // Adds a backslash so a caption like "C:" becomes "C:\", which path prefix
                    // checks rely on.
                    diskStat.caption = Convert.ToString(management["Caption"]) + @"\";
                    diskStats.Add(diskStat);
                }
            }
            return diskStats;
        }


        #endregion

        #region (UI handling)
        /// <summary>
        /// Handles the event raised when Click is raised on Back
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">Arguments related with the event</param>
        private void winButtonBack_Click(object sender, System.EventArgs e)
        {
            NavigateWizard(WizardStepEventArgs.Back);
        }
        /// <summary>
        /// Handles the event raised when Click is raised on Next
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">Arguments related with the event</param>
        private void winButtonNext_Click(object sender, System.EventArgs e)
        {
            // Repeats the enabled check inside the handler, so Next does nothing while no usable
            // location is chosen.
            if (winButtonNext.Enabled)
            {
                // When the path equals the configured one, nothing is written and the wizard
                // simply moves to the next step.
                if (_selectedInstallLocation != SimWizardContext.Current.InstallManager.ConfigParams.InstallPath)
                {
                    // The registry is written first, then the config object is updated and saved.
                    SimRegistry.SetSimSetting(SimSetting.PlatformInstallDir, _selectedInstallLocation);
                    SimWizardContext.Current.InstallManager.ConfigParams.InstallPath = _selectedInstallLocation;
                    SimWizardContext.Current.InstallManager.ConfigParams.Save();
                    
                    // The test uses the list's selected item. If the registry InstallDir lies on
                    // that drive, the repository points to LocalRepositoryPath. Otherwise it
                    // becomes the chosen location plus \Installs\, and that folder is created when
                    // missing.
                    if (((string)SimRegistry.GetSimSetting(SimSetting.InstallDir)).StartsWith((SelectInstallDriveView.SelectedListViewItem as ExpandableListViewItem).ItemColumn1Text))
                    {
                        SimRegistry.SetSimSetting(SimSetting.PackageRepositoryPath, SimApplicationContext.Current.ProductListingManager.LocalRepositoryPath);
                        SimApplicationContext.Current.ProductListingManager.PackageRepositoryPath = SimApplicationContext.Current.ProductListingManager.LocalRepositoryPath;
                    }
                    else
                    {
                        string repoPath = _selectedInstallLocation + PackageFolderStructure;
                        SimRegistry.SetSimSetting(SimSetting.PackageRepositoryPath, repoPath);
                        SimApplicationContext.Current.ProductListingManager.PackageRepositoryPath = repoPath;
                        if (!Directory.Exists(repoPath))
                        {
                            Directory.CreateDirectory(repoPath);
                        }
                    }
                }
                NavigateWizard(WizardStepEventArgs.Next);
            }
        }

        /// <summary>
        /// Handles the event raised when Click is raised on Cancel
        /// </summary>
        /// <param name="sender">Object raising the event</param>
        /// <param name="e">Arguments related with the event</param>
        private void winButtonCancel_Click(object sender, System.EventArgs e)
        {
            // Resets both DialogResult values to None, so the wizard's cancel step, not the
            // button's preset result, decides whether the form closes.
            if (winButtonCancel.DialogResult == DialogResult.Cancel)
            {
                winButtonCancel.DialogResult = DialogResult.None;
                ParentForm.DialogResult = DialogResult.None;
            }

            NavigateWizard(WizardStepEventArgs.Cancel);

        }

        private void tableLayoutPanelMain_Paint(object sender, PaintEventArgs e)
        {

        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls, loads their resources and places them in the table grid by
        /// column and row. The sort settings set here are replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallLocationView));
            winButtonNext = new WinButton();
            winButtonBack = new WinButton();
            tableLayoutPanelMain = new TableLayoutPanel();
            labelAvailableDrive = new Label();
            SelectInstallDriveView = new ListView();
            winButtonCancel = new WinButton();
            lblPath = new Label();
            lblSelectedInstallPath = new Label();
            tableLayoutPanelMain.SuspendLayout();
            SuspendLayout();
            // 
            // winButtonNext
            // 
            resources.ApplyResources(winButtonNext, "winButtonNext");
            winButtonNext.BackColor = SystemColors.ButtonFace;
            winButtonNext.Name = "winButtonNext";
            winButtonNext.Click += new EventHandler(winButtonNext_Click);
            // 
            // winButtonBack
            // 
            resources.ApplyResources(winButtonBack, "winButtonBack");
            winButtonBack.BackColor = SystemColors.ButtonFace;
            winButtonBack.Name = "winButtonBack";
            winButtonBack.Click += new EventHandler(winButtonBack_Click);
            // 
            // tableLayoutPanelMain
            // 
            resources.ApplyResources(tableLayoutPanelMain, "tableLayoutPanelMain");
            tableLayoutPanelMain.Controls.Add(labelAvailableDrive, 0, 0);
            tableLayoutPanelMain.Controls.Add(SelectInstallDriveView, 0, 1);
            tableLayoutPanelMain.Controls.Add(winButtonBack, 2, 3);
            tableLayoutPanelMain.Controls.Add(winButtonNext, 3, 3);
            tableLayoutPanelMain.Controls.Add(winButtonCancel, 4, 3);
            tableLayoutPanelMain.Controls.Add(lblPath, 1, 2);
            tableLayoutPanelMain.Controls.Add(lblSelectedInstallPath, 0, 2);
            tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            tableLayoutPanelMain.Paint += new PaintEventHandler(tableLayoutPanelMain_Paint);
            // 
            // labelAvailableDrive
            // 
            resources.ApplyResources(labelAvailableDrive, "labelAvailableDrive");
            tableLayoutPanelMain.SetColumnSpan(labelAvailableDrive, 2);
            labelAvailableDrive.Name = "labelAvailableDrive";
            // 
            // SelectInstallDriveView
            // 
            tableLayoutPanelMain.SetColumnSpan(SelectInstallDriveView, 5);
            SelectInstallDriveView.CurrentSortBy = "Name";
            SelectInstallDriveView.CurrentSortOrder = SortOrder.Descending;
            resources.ApplyResources(SelectInstallDriveView, "SelectInstallDriveView");
            SelectInstallDriveView.IgnoreEvents = false;
            SelectInstallDriveView.Name = "SelectInstallDriveView";
            SelectInstallDriveView.SelectedItemColor = Color.FromArgb(209, 221, 235);
            // 
            // winButtonCancel
            // 
            resources.ApplyResources(winButtonCancel, "winButtonCancel");
            winButtonCancel.BackColor = SystemColors.ButtonFace;
            winButtonCancel.Name = "winButtonCancel";
            winButtonCancel.Click += new EventHandler(winButtonCancel_Click);
            // 
            // lblPath
            // 
            resources.ApplyResources(lblPath, "lblPath");
            tableLayoutPanelMain.SetColumnSpan(lblPath, 3);
            lblPath.Name = "lblPath";
            // 
            // lblSelectedInstallPath
            // 
            resources.ApplyResources(lblSelectedInstallPath, "lblSelectedInstallPath");
            lblSelectedInstallPath.Name = "lblSelectedInstallPath";
            // 
            // InstallLocationView
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanelMain);
            Name = "InstallLocationView";
            tableLayoutPanelMain.ResumeLayout(false);
            tableLayoutPanelMain.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }

    #region Helper class for disk information
    /// <summary>
    /// Byte counts for one local drive, with a caption ending in a backslash, as filled by
    /// GetDiskSpaceInformation.
    /// </summary>
    public class DiskInformation
    {
        public string caption;
        public ulong freeSpace;
        public ulong usedSpace;

        public DiskInformation()
        {
        }
    }
    #endregion

    #region class to support the new list control presentation
    /// <summary>
    /// Holds the display strings for one list row. Free and used space are GiB numbers without a
    /// unit, and the unit is appended when the columns are filled.
    /// </summary>
    internal class InstallLocationViewListItem
    {
        public string Disk;
        public string FreeSpace;
        public string UsedSpace;

        public InstallLocationViewListItem(string disk, string freeSpace, string usedSpace)
        {
            this.Disk = disk;
            this.FreeSpace = freeSpace;
            this.UsedSpace = usedSpace;
        }
    }
    #endregion

    /// <summary>
    /// Returns the text given to its constructor as Message. The base Exception receives no
    /// message, so this override is the only source of the text.
    /// </summary>
    public class DiskException : Exception
    {
        string m_strErr;

        public DiskException(string strErr)
        {
            m_strErr = strErr;
        }

        /// <summary>
        /// You overide it to provide your own message
        /// </summary>
        public override string Message
        {
            get
            {
                return m_strErr;
            }
        }
    }
}
