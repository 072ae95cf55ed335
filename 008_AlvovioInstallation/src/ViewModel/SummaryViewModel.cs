/*
 * The view model behind the wizard's summary page picks its title, label and button text from a
 * table keyed by wizard mode and sub-mode. It has SummaryManager render the pending work as
 * markup, wraps that in an HTML page and raises change notifications for the bound view. The
 * wizard calls Init first to hand over the navigation callback, then Loaded whenever the page
 * appears. Loaded must run before Next reaches its logging step, because the summary text it logs
 * is only created during rendering. Next runs a chain of mode-dependent checks and prompts and
 * navigates only if none of them aborts, while Back and Cancel navigate directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Controls.WebBrowserControl;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel
{
    public class SummaryViewModel : IViewModel<SummaryViewModelType>, INotifyPropertyChanged
    {
        /// <summary>
        /// These sub-mode values are used only as branding keys. They replace kBackupRecovery in
        /// the key, splitting it by whether the recovery content is a backup collection.
        /// </summary>
        private const int BackupSummaryMode = 4;
        private const int RestoreSummaryMode = 5;

        /// <summary>
        /// Plain-text summary that SummaryManager fills through a ref argument in
        /// InitializeContent. Next writes it to the log just before navigating forward.
        /// </summary>
        private StringBuilder _summaryItems;
        /// <summary>
        /// Flipped by PackagesCommand and passed to the CreatePackage and default install
        /// renderers.
        /// </summary>
        private bool _showPackages;
        /// <summary>
        /// Flipped by SortCommand and read only by the default install renderer.
        /// </summary>
        private bool _sortAlphabeticalOrder;
        private SummaryViewModelType _type;

        /// <summary>
        /// Text set for one summary variant: page title, help text, label and next-button text.
        /// Loaded reads only the label and button here.
        /// </summary>
        internal class SummaryViewBranding
        {
            internal string _pagetitle;
            internal string _helptext;
            internal string _label;
            internal string _button;

            internal SummaryViewBranding(string title, string help, string label, string button)
            {
                _pagetitle = title;
                _helptext = help;
                _label = label;
                _button = button;
            }
        }

        /// <summary>
        /// Keys come from ModeKey(wizard mode, sub-mode), with 0 as the sub-mode for modes that
        /// have none. Any combination missing from this table falls back to the install wording
        /// built in GetBranding.
        /// </summary>
        private static readonly Dictionary<long, SummaryViewBranding> _summaryViewBranding = new Dictionary<long, SummaryViewBranding>()
        {
            { ModeKey((int)WizardMode.ReconfigureDatabase, (int)NSSettingsConfigurationMode.kDatabaseConfig),  new SummaryViewBranding(UIStrings.Review_Database_Settings,  UIStrings.Review_Database_Settings_Help,          UIStrings.Database_Summary,  UIStrings.Begin_Configuration)},
            { ModeKey((int)WizardMode.ReconfigureDatabase, (int)NSSettingsConfigurationMode.kSettingsConfig), new SummaryViewBranding(UIStrings.Review_NS_Settings,        UIStrings.Review_NS_Settings_Help,               UIStrings.NSSettings_Summary,            UIStrings.Begin_Configuration)},
            { ModeKey((int)WizardMode.ReconfigureDatabase, (int)NSSettingsConfigurationMode.kSettingsRepair), new SummaryViewBranding(UIStrings.Review_NS_Settings,UIStrings.Review_NS_RecoverySettings_Help,               UIStrings.NSSettings_Summary,            UIStrings.Begin_Configuration)},
            { ModeKey((int)WizardMode.RepairITMS,          (int)RepairSelectionMode.kReconfigure),  new SummaryViewBranding(UIStrings.Review_Products_To_Reconfigure,  UIStrings.Review_Reconfigure_Help, UIStrings.Reconfigure_Summary, UIStrings.Begin_Configuration)},
            { ModeKey((int)WizardMode.RepairITMS,          (int)RepairSelectionMode.kMSIRepair),               new SummaryViewBranding(UIStrings.Review_Products_To_Repair,        UIStrings.Review_Repair_Help, UIStrings.Repair_Summary, UIStrings.Begin_Repair)},
            { ModeKey((int)WizardMode.RepairITMS,          (int)RepairSelectionMode.kFullRepair),     new SummaryViewBranding(UIStrings.Review_Products_To_FullRepair,   UIStrings.Review_Repair_Reconfigure_Help, UIStrings.Repair_Summary, UIStrings.Begin_Repair)},
            { ModeKey((int)WizardMode.RepairITMS,          BackupSummaryMode),                                 new SummaryViewBranding(UIStrings.Review_For_Backup,                UIStrings.Review_Backup_Help, UIStrings.Backup_Summary, UIStrings.Begin_Backup)},
            { ModeKey((int)WizardMode.RepairITMS,          RestoreSummaryMode),                                new SummaryViewBranding(UIStrings.Review_For_Restore,               UIStrings.Review_Restore_Help, UIStrings.Restore_Summary, UIStrings.Begin_Restore)},
            { ModeKey((int)WizardMode.CreatePackage,       0),                                                 new SummaryViewBranding(UIStrings.Review_Install_Package,          UIStrings.Review_Install_Package_Help,           UIStrings.Package_Summary, UIStrings.Begin_Build)},
            { ModeKey((int)WizardMode.Uninstall,           0),                                                 new SummaryViewBranding(UIStrings.Uninstall,                       UIStrings.Review_UnInstall_Help,  UIStrings.Uninstall_Summary, UIStrings.Begin_Uninstall)},
        };

        /// <summary>
        /// Receives the finished HTML page in InitializeContent and is handed to the view as an
        /// untyped object through HTMLContent.
        /// </summary>
        private readonly HTMLContent _htmlContentProvider = new HTMLContent();

        /// <summary>
        /// The summary page never disables its next button, so any blocking happens inside Next
        /// itself.
        /// </summary>
        public bool NextEnabled
        {
            get { return true; }
        }

        public object HTMLContent
        {
            get { return _htmlContentProvider; }
        }

        /// <summary>
        /// These properties do not notify on set, so Loaded and InitializeContent raise
        /// PropertyChanged by name after assigning them.
        /// </summary>
        public string SummaryContent { get; set; }
        public string HTMLSummaryContent { get; set; }
        public string Label { get; set; }
        public string NextText { get; set; }

        public SIMCommand PackagesCommand { get; private set; }
        public SIMCommand SortCommand { get; private set; }
        public SIMCommand NextCommand { get; private set; }
        public SIMCommand BackCommand { get; private set; }
        public SIMCommand CancelCommand { get; private set; }

        private Action<WizardStepEventArgs> _navigateWizard;

        /// <summary>
        /// Each command wraps one of this class's async methods, so the view triggers navigation
        /// and the toggles only through these.
        /// </summary>
        public SummaryViewModel()
        {
            NextCommand = new SIMCommand(Next);
            BackCommand = new SIMCommand(Back);
            CancelCommand = new SIMCommand(Cancel);
            SortCommand = new SIMCommand(SortOrder);
            PackagesCommand = new SIMCommand(PackagesContent);
        }

        public SummaryViewModelType Type
        {
            get { return _type;}
            // CallerMemberName makes the notification name "Type" without passing it explicitly.
            private set
            {
                _type = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// GetBranding reads the wizard context rather than the type argument, so the context's
        /// mode must already be set when the page loads. Content is rendered before the label and
        /// button notifications are raised.
        /// </summary>
        public async Task Loaded(SummaryViewModelType type)
        {
            Type = type;
            var _branding = GetBranding();
            NextText = _branding._button;
            Label = _branding._label;
            InitializeContent();
            OnPropertyChanged("NextText");
            OnPropertyChanged("Label");
            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the callback that Next, Back and Cancel invoke on a thread-pool task.
        /// </summary>
        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        public async Task Next()
        {
            // True only for RepairITMS in backup/recovery mode. Such runs skip the
            // installer-service, app-pool, process, port and reboot checks below.
            bool repairAndRestore = SimWizardContext.Current.CurrentWizardMode == WizardMode.RepairITMS && SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kBackupRecovery;
			// The installed-PF list is shown for database-config reconfiguration, and for repair
			// modes other than MSI repair and backup/recovery. An empty list skips the dialog, and
			// any result other than OK aborts.
			if ((SimWizardContext.Current.CurrentWizardMode == WizardMode.ReconfigureDatabase && SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == NSSettingsConfigurationMode.kDatabaseConfig) ||
                (SimWizardContext.Current.CurrentWizardMode == WizardMode.RepairITMS && SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode != RepairSelectionMode.kMSIRepair && !repairAndRestore))
            {
                var installedPF = Utils.GetPFInstalledForCurrentVersion();
                if (installedPF.Count != 0 && DialogResult.OK != WPFUtils.ShowPFsListDlg(installedPF, SimWizardContext.Current.WizardManager.WizardForm))
                    return;
            }
            // Database reconfiguration navigates straight after the PF check. It bypasses every
            // later check and does not log the summary.
            if (SimWizardContext.Current.CurrentWizardMode == WizardMode.ReconfigureDatabase)
            {
                await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
                return;
            }

            string restoreProductListStr;
            // The detector only runs in a restore because of short-circuiting. When it finds vital
            // content, the warning lists the affected products and Cancel aborts.
            if (repairAndRestore && BackupRestoreSelectionManager.DetectVitalRestoreContent(out restoreProductListStr) && DialogResult.Cancel == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create( 
                string.Format(UIStrings.RestoreWarning, Environment.NewLine, restoreProductListStr),
                SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)))
                return;

            // Outside package creation and restore, the wizard stops with a message when
            // Msi.IsInstallerServiceFree returns false.
            if (SimWizardContext.Current.CurrentWizardMode != WizardMode.CreatePackage
                 && !repairAndRestore && !Msi.IsInstallerServiceFree())
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(
                    string.Format(UIStrings.AnotherInstallationDetected, Environment.NewLine), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning));
                return;
            }

			// App-pool, running-process and web-site-port checks apply only outside these four
			// modes and outside a restore. Each check aborts Next when it fails.
			if (SimWizardContext.Current.CurrentWizardMode != WizardMode.CreatePackage
                 && SimWizardContext.Current.CurrentWizardMode != WizardMode.CriticalSIMUpdate
                 && SimWizardContext.Current.CurrentWizardMode != WizardMode.InstallOptions
                 && SimWizardContext.Current.CurrentWizardMode != WizardMode.UpgradeSIM
                 && !repairAndRestore)
            {
                // Check AppPoolSettings
                if (!SummaryManager.IsAppPoolSettingsValid())
                    return;

				// The version test is strictly greater than 7.6.0, so 7.6.1 triggers the process
				// check while 7.6.0 does not.
				if (SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured &&
                    SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall) > new Version(7, 6, 0))
			    {    
                    List<string> ITMSProcesses = Utils.GetITMSProcessesRunning();
                    if (ITMSProcesses.Any())
                    {
                        // Builds one line per running process from the item template, each
                        // prefixed with a box glyph, and inserts them into the close-console
                        // warning.
                        string ITMSProcessTxt = string.Empty;
                        foreach (string s in ITMSProcesses)
                            ITMSProcessTxt += string.Format(UIStrings.CloseNsWarningItemTemplate, Environment.NewLine, "❏", s);//❏ - \u274F

                        if (DialogResult.Cancel == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create( 
                            string.Format(UIStrings.CloseNsConsoleWarning, Environment.NewLine, ITMSProcessTxt),
                                SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)))
                            return;
                    }
				}

                if (!Utils.ValidateWebSitePortSetting())
                {
                    return;
                }
			}

			// The reboot check excludes fewer modes than the block above. InstallOptions skips the
			// app-pool checks but still gets this prompt, and it is shown through ShowDialog(null)
			// instead of PromptUser.
			var proceed = true;
            if (SimWizardContext.Current.CurrentWizardMode != WizardMode.CreatePackage &&
                SimWizardContext.Current.CurrentWizardMode != WizardMode.CriticalSIMUpdate &&
                SimWizardContext.Current.CurrentWizardMode != WizardMode.UpgradeSIM &&
                !repairAndRestore && Utils.IsPendingReboot())
            {
                var confirmationPrompt = MessageBoxSIM.Create(
                    string.Format(UIStrings.PendingReboot, SimSkin.Current.AppName),
                    SimSkin.Current.AppName,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                if (DialogResult.Cancel == confirmationPrompt.ShowDialog(null))
                    proceed = false;
            }
			
            if (proceed)
            {
                // Reaching here means every applicable check passed or was confirmed. The rendered
                // summary is logged before the wizard moves on.
                LogActivity.ReportInfo(_summaryItems.ToString());
				await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
            }
        }

        /// <summary>
        /// Back needs no checks and navigates at once, like Cancel.
        /// </summary>
        public async Task Back()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Back));
        }

        public async Task Cancel()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Cancel));
        }

        /// <summary>
        /// Flips the order and re-renders, so two clicks return to the original order. The default
        /// install renderer is the only one that reads this flag.
        /// </summary>
        public async Task SortOrder()
        {
            _sortAlphabeticalOrder = !_sortAlphabeticalOrder;
            InitializeContent();
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Flips package visibility and re-renders. Only CreatePackage and the default install
        /// renderer use the flag.
        /// </summary>
        public async Task PackagesContent()
        {
            _showPackages = !_showPackages;
            InitializeContent();
            await TaskExtensions.Completed();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this,
                                new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Packs the mode into the high 32 bits and the sub-mode into the low 32 bits. For example,
        /// ModeKey(2, 5) is (2 &lt;&lt; 32) | 5 = 8589934597. The uint cast stops a negative
        /// sub-mode from sign-extending: -1 becomes 4294967295 and leaves the mode bits intact.
        /// </summary>
        private static long ModeKey(int i1, int i2)
        {
            return ((long) (i1) << 32) | (uint) i2;
        }
        /// <summary>
        /// Builds the same key shape the table uses, then looks it up. ReconfigureDatabase keys on
        /// the selected configuration mode, RepairITMS on the repair mode, and every other mode on
        /// 0.
        /// </summary>
        internal static SummaryViewBranding GetBranding()
        {
            long key;
            switch (SimWizardContext.Current.CurrentWizardMode)
            {
                case WizardMode.ReconfigureDatabase:
                    key = ModeKey((int)SimWizardContext.Current.CurrentWizardMode,
                        (int)SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode);
                    break;
                case WizardMode.RepairITMS:
                    int selectedRepairMode;
                    // For backup/recovery, the sub-mode becomes BackupSummaryMode (4) when
                    // collecting a backup and RestoreSummaryMode (5) otherwise.
                    if (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode ==
                        RepairSelectionMode.kBackupRecovery)
                        selectedRepairMode = SimWizardContext.Current.InstallManager.RecoveryContent.IsBackupCollection ? BackupSummaryMode : RestoreSummaryMode;
                    else
                        selectedRepairMode = (int)SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode;
                    key = ModeKey((int) SimWizardContext.Current.CurrentWizardMode, selectedRepairMode);
                    break;
                default:
                    key = ModeKey((int) SimWizardContext.Current.CurrentWizardMode, 0);
                    break;
            }
            SummaryViewBranding branding;
            if (_summaryViewBranding.TryGetValue(key, out branding))
                return branding;
            // Any unmatched mode gets install wording, with CreateInstallList changing only the
            // button text to Create_List. A new object is returned each call rather than a cached
            // one.
            return new SummaryViewBranding(UIStrings.Review_Products_To_Install, UIStrings.Review_Install_Help, UIStrings.Install_Summary, 
                SimWizardContext.Current.CurrentWizardMode == WizardMode.CreateInstallList ? UIStrings.Create_List : UIStrings.Begin_Install);
        }

        #region Content Render

        /// <summary>
        /// Chooses the SummaryManager renderer by the same mode and sub-mode split that GetBranding
        /// uses. It then wraps the result in a page and notifies the view.
        /// </summary>
        private void InitializeContent()
        {
            // A fresh builder on each render keeps sort and package toggles from appending a
            // second copy of the summary to the logged text.
            _summaryItems = new StringBuilder();
            switch (SimWizardContext.Current.CurrentWizardMode)
            {
                case WizardMode.ReconfigureDatabase:
                    if (SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == NSSettingsConfigurationMode.kSettingsRepair)
                    {
                        SummaryContent = SummaryManager.PrepareContentForSettingsRepair(ref _summaryItems);
                    }
                    else
                    {
                        SummaryContent = SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == NSSettingsConfigurationMode.kDatabaseConfig ?
                            SummaryManager.PrepareContentForDBConfig(ref _summaryItems) : SummaryManager.PrepareContentForNSConfig(ref _summaryItems);
                    }
                    break;
                case WizardMode.RepairITMS:
                    SummaryContent = SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode ==
                        RepairSelectionMode.kBackupRecovery?
                        SummaryManager.PrepareContentForBackupRestore(SimWizardContext.Current.InstallManager.RecoveryContent.IsBackupCollection, ref _summaryItems): 
                        SummaryManager.PrepareContentForRepair(ref _summaryItems);
                break;
                
                case WizardMode.CreatePackage:
                    SummaryContent = SummaryManager.PrepareContentForCreatePackage(_showPackages, ref _summaryItems);
                    break;

                case WizardMode.Uninstall:
                    SummaryContent = SummaryManager.PrepareContentForUninstall(ref _summaryItems);
                    break;

                default:
                    SummaryContent = SummaryManager.PrepareContentForInstall(_showPackages, _sortAlphabeticalOrder, ref _summaryItems);
                    break;
            }

            // Doubled braces escape the CSS braces for string.Format. SummaryContent is inserted
            // unescaped into the body, so the renderers' output is treated as HTML markup.
            HTMLSummaryContent = string.Format(@"<html>
                <head>
                    <meta http-equiv='Content-Type' content='text/html;charset=UTF-8'>
                    <title>EULA</title>
                    <style>
                        body{{ font-family: arial; font-size:12px; }}
                    </style>
                </head>
                <body>{0}</body>
            </html>", SummaryContent);

            // The provider gets the page before the notifications fire, so a view refreshing on
            // HTMLContent sees the new markup.
            _htmlContentProvider.SetHTML(HTMLSummaryContent);

            OnPropertyChanged("HTMLSummaryContent");
            OnPropertyChanged("SummaryContent");
            OnPropertyChanged("HTMLContent");
        }

        #endregion
    }
}
