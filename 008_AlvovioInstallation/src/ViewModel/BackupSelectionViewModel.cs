/*
 * Drives one wizard page where the user picks a backup or restore mode, loads the matching items
 * from a chosen location, validates the path and passwords, and then runs the operation or moves
 * the wizard on. The page type is a flag set. It selects a static branding entry that sets the
 * texts, the visible buttons and the modes offered. Loaded calls InitializeView when the type
 * changes. InitializeView restores the last-used paths from the registry, builds AvailableModes
 * and sets SelectedMode, which queues OperationChanged to reload the items through
 * InitializeOperationMode. Every mode-dependent property reads SelectedMode through GetOpMode.
 * Next validates the input, saves the path, runs a KMS backup or restore or a settings backup,
 * finalizes the selection and calls the navigation callback stored by Init.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.UI.Win32;
using Alvovio.Installation.ViewModel.Dialog;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Controls;
using Alvovio.Installation.WPF.Controls.ValidationProviderControl;
using Alvovio.Installation.WPF.View.BackupSelectionView;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel
{
    /// <summary>
    /// Represents Backup-Restore selection view model
    /// </summary>
    public sealed class BackupSelectionViewModel : IViewModel<BackupSelectionViewModelType>, INotifyPropertyChanged
    {
        #region Static fields

        #region Public fields

        /// <summary>
        /// Pairs the last-used path for one mode with the registry setting it is saved under. Next
        /// writes Value and persists it, and OperationChanged reads Value back to prefill Location.
        /// </summary>
        private class LocationForMode
        {
            public string Value;
            public SimConfigurationSetting Setting;
        }

        /// <summary>
        /// Texts, visible buttons and allowed operations for one page kind. GetCurrentBranding
        /// copies each non-empty Legacy field over its normal counterpart when the detected version
        /// is below Utils.Smp85Ru2Version.
        /// </summary>
        internal class BackupViewBranding
        {
            /// <summary>
            /// Each bit lets InitializeView add one entry to AvailableModes. The two data bits are
            /// honoured only when the version check in InitializeView also passes; the KMS bits are
            /// not version-gated.
            /// </summary>
            [Flags]
            internal enum AvailableOperations
            {
                DataBackup = 1 << 0,
                KMSBackup = 1 << 1,
                DataRestore = 1 << 2,
                KMSRestore = 1 << 3,

                All = DataBackup | KMSBackup | DataRestore | KMSRestore
            }

            /// <summary>
            /// Each bit makes one wizard button visible. The combined values name sets of buttons;
            /// for example, kSN is 1 | 4 = 5, which shows only Skip and Next, as the backup-only
            /// page uses.
            /// </summary>
            [Flags]
            internal enum ButtonState
            {
                kSkipVisible = 1 << 0,
                kBackVisible = 1 << 1,
                kNextVisible = 1 << 2,
                kCancelVisible = 1 << 3,
                kBNC = kBackVisible | kNextVisible | kCancelVisible,
                kSN = kSkipVisible | kNextVisible,
                kAll = kSkipVisible | kBackVisible | kNextVisible | kCancelVisible
            }

            internal string GridLabel { get; set; }
            internal string LegacyGridLabel { get; set; }
            internal string PageTitle { get; set; }
            internal string HelpText { get; set; }
            internal string InfoMessage { get; set; }
            internal string LegacyPageTitle { get; set; }
            internal string LegacyHelpText { get; set; }
            internal string LegacyInfoMessage { get; set; }
            internal string NextTextBackup { get; set; }
            internal string NextTextRestore { get; set; }
            internal string CancelText { get; set; }
            internal ButtonState Buttons { get; set; }
            internal AvailableOperations Operations { get; set; }

            public BackupViewBranding() { }

            /// <summary>
            /// Copies every property one by one, all thirteen of them. A property added to the
            /// class must also be added here, or copies made with this constructor will leave it at
            /// its default.
            /// </summary>
            protected BackupViewBranding(BackupViewBranding other)
            {
                GridLabel = other.GridLabel;
                LegacyGridLabel = other.LegacyGridLabel;
                PageTitle = other.PageTitle;
                HelpText = other.HelpText;
                InfoMessage = other.InfoMessage;
                LegacyPageTitle = other.LegacyPageTitle;
                LegacyHelpText = other.LegacyHelpText;
                LegacyInfoMessage = other.LegacyInfoMessage;
                NextTextBackup = other.NextTextBackup;
                NextTextRestore = other.NextTextRestore;
                CancelText = other.CancelText;
                Buttons = other.Buttons;
                Operations = other.Operations;
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Static, so all instances share these entries. The keys are the three page kinds.
        /// GetCurrentBranding masks a page type down to these bits before the lookup, and it may
        /// overwrite an entry's fields with its legacy texts. Restore-only pages offer only KMS
        /// restore and show all four buttons. Backup-only pages offer data and KMS backup with only
        /// Skip and Next visible.
        /// </summary>
        private static readonly Dictionary<BackupSelectionViewModelType, BackupViewBranding> _backupViewBranding =
            new Dictionary<BackupSelectionViewModelType, BackupViewBranding>
            {
                {  BackupSelectionViewModelType.kBackupRestore, new BackupViewBranding
                    {
                        PageTitle = UIStrings.BackupRestore ,
                        HelpText = UIStrings.BackupRestoreHelp,
                        InfoMessage = WpfBackupSelectionViewResources.lblInfo,
                        LegacyInfoMessage = WpfBackupSelectionViewResources.lblInfoLegacy,
                        LegacyPageTitle = UIStrings.KMSKeyBackupRestore,
                        LegacyHelpText = UIStrings.KMS_HelpBR,
                        GridLabel = WpfBackupSelectionViewResources.DataForBackupRestore,
                        Buttons = BackupViewBranding.ButtonState.kBNC,
                        Operations = BackupViewBranding.AvailableOperations.All,
                        NextTextBackup = WpfBackupSelectionViewResources.Next,
                        NextTextRestore = WpfBackupSelectionViewResources.Next,
                        CancelText = WpfBackupSelectionViewResources.Close
                    }
                },
                {  BackupSelectionViewModelType.kRestoreOnly, new BackupViewBranding
                    {
                        PageTitle = UIStrings.KMSKeyRestore,
                        HelpText = UIStrings.KMSKeyRestoreHelp,
                        InfoMessage = UIStrings.KMSKeyRestoreMessage,
                        GridLabel = WpfBackupSelectionViewResources.DataForBackupRestore,
                        Buttons = BackupViewBranding.ButtonState.kAll,
                        Operations = BackupViewBranding.AvailableOperations.KMSRestore,
                        NextTextBackup = WpfBackupSelectionViewResources.Next,
                        NextTextRestore = WpfBackupSelectionViewResources.Next,
                        CancelText = UIStrings.Cancel
                    }
                },
                {  BackupSelectionViewModelType.kBackupOnly, new BackupViewBranding
                    {
                        PageTitle = UIStrings.NSSettingsBackup ,
                        LegacyPageTitle = UIStrings.KMSKeyBackup,
                        HelpText = UIStrings.BackupHelp,
                        LegacyHelpText = UIStrings.KMS_Help,
                        LegacyInfoMessage = WpfBackupSelectionViewResources.lblInfoLegacy,
                        InfoMessage = WpfBackupSelectionViewResources.lblInfo,
                        GridLabel = WpfBackupSelectionViewResources.DataForBackup,
                        LegacyGridLabel = WpfBackupSelectionViewResources.KMSForBackupRestore,
                        Buttons = BackupViewBranding.ButtonState.kSN,
                        Operations = BackupViewBranding.AvailableOperations.DataBackup | BackupViewBranding.AvailableOperations.KMSBackup,                        
                        NextTextBackup = WpfBackupSelectionViewResources.Next,
                        NextTextRestore = WpfBackupSelectionViewResources.Next,
                        CancelText = UIStrings.Cancel
                    }
                }
            };

        #endregion

        #endregion

        /// <summary>
        /// Collection of available modes for the drop-down control
        /// </summary>
        public ObservableCollection<string> AvailableModes { get; } = new ObservableCollection<string>(); 

        #region Fields

        /// <summary>
        /// Holds the loaded entities and the selection rules. InitializeOperationMode reinitializes
        /// it for each mode. FinalizeSelection gives it the chosen items, the password and the
        /// location before the wizard moves forward.
        /// </summary>
        private readonly BackupRestoreSelectionManager _selectionManager = new BackupRestoreSelectionManager();

        /// <summary>
        /// Runs the KMS backup and restore started from Next. After a successful backup, its
        /// ExportPath is the folder shown to the user.
        /// </summary>
        private readonly KMSManager _kmsManager = new KMSManager();

        /// <summary>
        /// InitializeView fills one entry per ManagerMode. OperationChanged prefills Location from
        /// the entry, and Next stores the confirmed Location back into it and into the registry.
        /// </summary>
        private readonly
            Dictionary<BackupRestoreSelectionManager.ManagerMode, LocationForMode> _defaultLocationForMode =
                new Dictionary<BackupRestoreSelectionManager.ManagerMode, LocationForMode>();

        /// <summary>
        /// The location provider gets extra folder or file rules per mode in ValidateInput. The
        /// password provider also enforces the strong-password rule.
        /// </summary>
        private readonly ValidationProvider _locationValidationProvider = new ValidationProvider(new ValidationRuleEmpty(null));
        private readonly ValidationProvider _passwordValidationProvider = new ValidationProvider(new List<ValidationRule>{new ValidationRuleEmpty(null), new ValidationRuleStrongPassword(UIStrings.msgPasswordNotStrong)});
        private readonly ValidationProvider _confirmPasswordValidationProvider = new ValidationProvider(new ValidationRuleEmpty(null));

        /// <summary>
        /// Decryption passwords that opened an archive after a prompt. DecryptionRequiredOperation
        /// tries them first so the user is not asked again for archives that share a password.
        /// Nothing here clears the list, so it lasts across mode changes and reloads.
        /// </summary>
        private readonly List<SecureString> _passwords = new List<SecureString>();

        /// <summary>
        /// Holds one of the resource display strings of the modes. GetOpMode compares it by string
        /// equality, so the initial empty value, like any unmatched text, maps to kKMSRestore.
        /// </summary>
        private string _selectedMode = string.Empty;

        #endregion

        #region Public properties

        /// <summary>
        /// The display name of the currently selected mode
        /// </summary>
        public string SelectedMode
        {
            get => _selectedMode;
            set
            {
                // No PropertyChanged is raised here; UpdateControls raises it for SelectedMode
                // once the reload chain has run.
                _selectedMode = value;
                // The mode change is started without being awaited, so the setter returns before
                // the items reload. It runs after any earlier mode change has finished.
                _operationChangedTask = ChainOperationChanged(_operationChangedTask);
            }
        }

        /// <summary>
        /// Visibility of License Data display controls
        /// </summary>
        public Visibility DateVisibility => GetOpMode() != BackupRestoreSelectionManager.ManagerMode.kBackup ?  Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Visibility of encryption password field
        /// </summary>
        public Visibility PasswordControlsVisible => GetOpMode() != BackupRestoreSelectionManager.ManagerMode.kBackup && GetOpMode() != BackupRestoreSelectionManager.ManagerMode.kKMSBackup ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// ValidateInput calls Validate and Invalidate on these same instances, so their recorded
        /// results are what bindings to these properties see.
        /// </summary>
        public object LocationValidationProvider => _locationValidationProvider;

        public object PasswordValidationProvider => _passwordValidationProvider;

        public object ConfirmPasswordValidationProvider => _confirmPasswordValidationProvider;

        /// <summary>
        /// Currently entered system management settings password
        /// </summary>
        public SecureString SecuredPassword { get; set; }

        /// <summary>
        /// Currently entered confirmation password for system management settings password
        /// </summary>
        public SecureString ConfirmSecuredPassword { get; set; }

        /// <summary>
        /// Current location path to backup/restore data.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Indicates whether location text box should be enabled or disabled.
        /// </summary>
        public bool IsLocationEnabled
        {
            get
            {
                // Only the two backup modes allow typing a path. In restore modes the path changes
                // only through Browse, which also reloads the items.
                return GetOpMode() == BackupRestoreSelectionManager.ManagerMode.kKMSBackup || GetOpMode() == BackupRestoreSelectionManager.ManagerMode.kBackup;
            }
        }

        /// <summary>
        /// Header text that explains the mode of operation to the user.
        /// </summary>
        public string InfoMessage => GetCurrentBranding(_type).InfoMessage;

        /// <summary>
        /// Visibility of the Next button
        /// </summary>
        public Visibility NextVisible => (GetCurrentBranding(_type).Buttons & BackupViewBranding.ButtonState.kNextVisible) != BackupViewBranding.ButtonState.kNextVisible ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Text on the Next button
        /// </summary>
        public string NextText => GetNextText();

        /// <summary>
        /// Text on the Cancel button
        /// </summary>
        public string CancelText => GetCurrentBranding(_type).CancelText;

        /// <summary>
        /// Visibility of the Cancel button
        /// </summary>
        public Visibility CancelVisible => (GetCurrentBranding(_type).Buttons & BackupViewBranding.ButtonState.kCancelVisible) != BackupViewBranding.ButtonState.kCancelVisible ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Enabled state of the Next button 
        /// </summary>
        public bool NextEnabled
        {
            get
            {
                // KMS backup needs no item selection, so Next stays enabled for it. Every other
                // mode needs the selection manager to report a selected item among the loaded
                // entities.
                if (GetOpMode() != BackupRestoreSelectionManager.ManagerMode.kKMSBackup)
                {
                    return BackupRestoreSelectionManager.IsAnyItemSelected(Items.Select(obj => obj.AssociatedItem).ToArray());
                }

                return true;
            }
        }

        /// <summary>
        /// Visibility of the Back button
        /// </summary>
        public Visibility BackVisible => (GetCurrentBranding(_type).Buttons & BackupViewBranding.ButtonState.kBackVisible) != BackupViewBranding.ButtonState.kBackVisible ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Visibility of the Skip button
        /// </summary>
        public Visibility SkipVisible => (GetCurrentBranding(_type).Buttons & BackupViewBranding.ButtonState.kSkipVisible) != BackupViewBranding.ButtonState.kSkipVisible ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Collection of products which can be managed via backup or restore.
        /// </summary>
        public ObservableCollection<BackupRestoreItem> Items { get; } = new ObservableCollection<BackupRestoreItem>();

        /// <summary>
        /// Backup/Restore page label
        /// </summary>
        public string ProductListLabel => GetCurrentBranding(_type).GridLabel;

        #endregion

        #region Commands

        /// <summary>
        /// Navigates wizard forward
        /// </summary>
        public SIMCommand NextCommand { get; private set; }

        /// <summary>
        /// Navigates wizard backward
        /// </summary>
        public SIMCommand BackCommand { get; private set; }

        /// <summary>
        /// Cancels the etire wizards operation
        /// </summary>
        public SIMCommand CancelCommand { get; private set; }

        /// <summary>
        /// Navigates to next wizard step
        /// </summary>
        public SIMCommand SkipCommand { get; private set; }

        /// <summary>
        /// Toggles between backup and restore modes
        /// </summary>
        public SIMCommand OperationChangedCommand { get; private set; }

        /// <summary>
        /// Navigates to OS browse folder dialog
        /// </summary>
        public SIMCommand BrowseCommand { get; private set; }

        #endregion

        /// <summary>
        /// Each command wraps one of the async methods. Init must still run before any navigation
        /// command, because the navigation callback is set only there.
        /// </summary>
        public BackupSelectionViewModel()
        {
            NextCommand = new SIMCommand(Next);
            BackCommand = new SIMCommand(Back);
            CancelCommand = new SIMCommand(Cancel);
            SkipCommand = new SIMCommand(Skip);
            OperationChangedCommand = new SIMCommand(OperationChanged);
            BrowseCommand = new SIMCommand(Browse);
        }

        #region Implementation of IViewModel

        /// <summary>
        /// Currently processed page type within wizard
        /// </summary>
        public BackupSelectionViewModelType Type
        {
            get => _type;
            private set
            {
                // Only Type is announced here; properties that depend on branding are refreshed by
                // UpdateControls or InitializeView.
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Rebuilds the modes and items only when the page type differs from the last load.
        /// Returning with the same type keeps the current selection and items and only re-raises
        /// notifications. On the first call _lastType holds the enum default, so any other type
        /// triggers InitializeView.
        /// </summary>
        public async Task Loaded(BackupSelectionViewModelType type)
        {
            Type = type;
            if (_lastType != type)
            {
                //We need change to view for the backup page
                await InitializeView();
            }
            else
            {
                UpdateControls();
            }

            // Recorded only after initialization succeeds, so if InitializeView throws, the next
            // Loaded with the same type tries again.
            _lastType = type;

            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Called on initialization of the page
        /// </summary>
        /// <param name="navigateWizard">Callback delegate to navigate wizard forward/back</param>
        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            // Every navigation method later calls this delegate on a thread-pool thread through
            // Task.Run.
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Navigates to next wizard step
        /// </summary>
        [UsedImplicitly]
        public async Task Next()
        {
            // The mode is read once so all the steps below act on the same mode, even if
            // SelectedMode changes while an awaited step runs.
            BackupRestoreSelectionManager.ManagerMode mode = GetOpMode();

            //check validation rules
            if (!ValidateInput(mode))
            {
                // Nothing is saved or run; the validation providers keep the errors they recorded.
                return;
            }

            // The path is remembered before the operation runs, so it is kept even if the
            // operation fails. KMS restore works on a file, so the registry gets its folder:
            // "D:\\keys\\a.kms" is saved as "D:\\keys", while Value keeps the full file path.
            if (_defaultLocationForMode.ContainsKey(mode))
            {
                _defaultLocationForMode[mode].Value = Location;
                SimRegistry.SetSimSetting(_defaultLocationForMode[mode].Setting, mode == BackupRestoreSelectionManager.ManagerMode.kKMSRestore ? Path.GetDirectoryName(Location) : Location);
            }

            // After a successful KMS backup the items are reloaded, because BackupKMSFile
            // registered the new backup with the selection manager.
            if (mode == BackupRestoreSelectionManager.ManagerMode.kKMSBackup)
            {
                if (!BackupKMSFile()) return;

                await InitializeOperationMode();
                UpdateControls();
            }
            // A failed restore keeps the user on the page; RestoreKMSFile has already shown any
            // message.
            if (mode == BackupRestoreSelectionManager.ManagerMode.kKMSRestore)
            {
                if (!RestoreKMSFile())
                {
                    return;
                }
            }

            // Data backup on a backup-only page runs here. The selection is finalized first, and
            // an error stops the wizard from moving on.
            if ((Type & BackupSelectionViewModelType.kBackupOnly) == BackupSelectionViewModelType.kBackupOnly && mode == BackupRestoreSelectionManager.ManagerMode.kBackup)
            {
                // Reset before the backup so that only the result of this run decides whether to
                // stop.
                _errorsDetected = false;
                _selectionManager.FinalizeSelection(Items.Select(obj => obj.AssociatedItem).ToArray(), SecuredPassword, Location);
                await BackupNSSettings();
                if (_errorsDetected) return;
            }      
            
            // When the page type has the kBackupRestore bit and the mode is a KMS mode, the KMS
            // operation above is the whole action and the page stays. In every other case the
            // selection is finalized and the wizard moves forward.
            if ((Type & BackupSelectionViewModelType.kBackupRestore) == 0 || (mode != BackupRestoreSelectionManager.ManagerMode.kKMSRestore && mode != BackupRestoreSelectionManager.ManagerMode.kKMSBackup))
            {
                _selectionManager.FinalizeSelection(Items.Select(obj => obj.AssociatedItem).ToArray(), SecuredPassword, Location);
                await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
            }
        }

        /// <summary>
        /// Goes to previous wizard step
        /// </summary>
        [UsedImplicitly]
        public async Task Back()
        {
            // Moves back with no validation and nothing saved.
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Back));
        }

        /// <summary>
        /// Cancel wizard
        /// </summary>
        [UsedImplicitly]
        public async Task Cancel()
        {
            // Pages flagged kCloseOnNext report Close instead of Cancel to the wizard.
            if ((Type & BackupSelectionViewModelType.kCloseOnNext) != 0)
            {
                await Task.Run(() => _navigateWizard(WizardStepEventArgs.Close));
            }
            else
            {
                await Task.Run(() => _navigateWizard(WizardStepEventArgs.Cancel));
            }
        }

        /// <summary>
        /// Navigates to next wizard step
        /// </summary>
        [UsedImplicitly]
        public async Task Skip()
        {
            // Restore-only pages ask for confirmation before skipping. If the user confirms, the
            // KMS restore path and password are cleared in the shared application context, and the
            // local path and password fields are cleared too.
            if ((Type & BackupSelectionViewModelType.kRestoreOnly) != 0)
            {
                if (DialogResult.Cancel == SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.SkipKMSConfig, SimSkin.Current.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information), DialogResult.OK))
                {
                    //The user declined to skip the restore.
                    return;
                }

                //Clear KMS path on user's consent to skip restore. 
                SimApplicationContext.Current.KMSRestorePath = string.Empty;
                SimApplicationContext.Current.KMSRestorePassword = string.Empty;
                Location = string.Empty;
                // Fresh empty strings replace the entered passwords; no PropertyChanged is raised
                // for them here.
                SecuredPassword = new SecureString();
                ConfirmSecuredPassword = new SecureString();
            }
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
        }

        /// <summary>
        /// Set inside BackupNSSettings' background work and read by Next right after that work
        /// finishes.
        /// </summary>
        private bool _errorsDetected;

        /// <summary>
        /// The busy dialog set in InitializeOperationMode. The password prompts raised from the
        /// loading callbacks use it as their owner, cast to IWin32Window or Window, whichever it
        /// is.
        /// </summary>
        private object _parentDialogForPwdDlg;

        private Action<WizardStepEventArgs> _navigateWizard;
        private BackupSelectionViewModelType _lastType;
        private BackupSelectionViewModelType _type;
        /// <summary>
        /// Set when the user picks Skip All in a decryption prompt, so the remaining encrypted
        /// entities of that load are skipped without asking. LoadBackupRestoreItems clears it after
        /// each load.
        /// </summary>
        private bool _skipFailedBackupEntities;
        /// <summary>
        /// The tail of the mode-change chain. It starts as an already completed task, so the first
        /// change runs at once.
        /// </summary>
        private Task _operationChangedTask = Task.FromResult(0);

        /// <summary>
        /// Waiting for the previous task first makes mode changes run one at a time, in the order
        /// they were made. Exceptions are logged and not rethrown, so the chain never faults, and
        /// InitializeView can await its tail safely.
        /// </summary>
        private async Task ChainOperationChanged(Task previous)
        {
            await previous;
            try
            {
                await OperationChanged();
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Failed to change operation mode.", exception);
            }
        }

        /// <summary>
        /// Performs operation mode change between Backup/Restore
        /// </summary>
        [UsedImplicitly]
        public async Task OperationChanged()
        {
            // Passwords are reset on every switch. Location takes the last-used path for the new
            // mode only when one is known; otherwise the current text stays. The items are then
            // reloaded and every binding is refreshed.
            SecuredPassword = new SecureString();
            ConfirmSecuredPassword = new SecureString();
            BackupRestoreSelectionManager.ManagerMode mode = GetOpMode();
            if (_defaultLocationForMode.ContainsKey(mode) && !string.IsNullOrEmpty(_defaultLocationForMode[mode].Value))
            {
                Location = _defaultLocationForMode[mode].Value;
            }
            await InitializeOperationMode();
            UpdateControls();
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Navigates to OS folder browse dialog
        /// </summary>
        [UsedImplicitly]
        public async Task Browse()
        {
            // Data backup, data restore and KMS backup pick a folder, starting from the current
            // Location. Any other mode, which means KMS restore, picks a file. Cancelling either
            // dialog leaves Location unchanged and reloads nothing.
            BackupRestoreSelectionManager.ManagerMode currentMode = GetOpMode();

            if (currentMode == BackupRestoreSelectionManager.ManagerMode.kBackup || currentMode == BackupRestoreSelectionManager.ManagerMode.kRestore || currentMode == BackupRestoreSelectionManager.ManagerMode.kKMSBackup)
            {
                FolderBrowseDialog fbd = new FolderBrowseDialog { Path = Location };
                if (fbd.ShowDialog() != DialogResult.OK) return;
                Location = fbd.Path;
            }
            else
            {
                OpenFileDialog ofd = new OpenFileDialog();
                if (ofd.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                Location = ofd.FileName;
            }

            // In restore modes the loaded content depends on the chosen path, so the items are
            // reloaded; backup modes keep their items.
            if (currentMode == BackupRestoreSelectionManager.ManagerMode.kRestore || currentMode == BackupRestoreSelectionManager.ManagerMode.kKMSRestore)
            {
                await InitializeOperationMode();
            }

            // Location raises no notification of its own, so the dependent bindings are refreshed
            // by hand.
            OnPropertyChanged("Location");
            OnPropertyChanged("IsLocationEnabled");
            OnPropertyChanged("SecuredPassword");
            OnPropertyChanged("ConfirmSecuredPassword");
            OnPropertyChanged("NextEnabled");
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Verifies the password and confirm password to the SMP rules.
        /// </summary>
        /// <param name="mode">Operating Mode</param>
        /// <returns>True if the password boxes are setup correctly</returns>
        private bool ValidateInput(BackupRestoreSelectionManager.ManagerMode mode)
        {
            // Every check runs even after one fails, so each provider records its own error. The
            // folder or file rule runs only when the empty-location rule has passed.
            bool isValid = _locationValidationProvider.Validate(Location);

            if (mode == BackupRestoreSelectionManager.ManagerMode.kBackup || mode == BackupRestoreSelectionManager.ManagerMode.kKMSBackup)
            {
                if (isValid)
                {
                    isValid = _locationValidationProvider.Validate(Location.Trim(),
                        new List<ValidationRule> {new ValidationFolderExistsWrite(null)});
                }

                // An untouched password box counts as empty (see GetPassword). Otherwise the plain
                // text of the entered password is checked against the empty and strong-password
                // rules.
                if (!_passwordValidationProvider.Validate(GetPassword(SecuredPassword).Length == 0
                    ? string.Empty
                    : Utils.GetPassword(SecuredPassword)))
                {
                    isValid = false;
                }

                // Only emptiness is checked here, so the placeholder text stands for any non-empty
                // confirmation. The real comparison follows below.
                if (!_confirmPasswordValidationProvider.Validate(GetPassword(ConfirmSecuredPassword).Length == 0
                    ? string.Empty
                    : "dummy"))
                {
                    isValid = false;
                }

                // The two passwords are compared only when everything else is valid, and a
                // mismatch is reported on the confirmation field.
                if (isValid && !Utils.GetPassword(GetPassword(SecuredPassword)).Equals(Utils.GetPassword(GetPassword(ConfirmSecuredPassword))))
                {
                    _confirmPasswordValidationProvider.Invalidate(UIStrings.Password_Mismatch_Error);
                    isValid = false;
                }
            }
            else if (mode == BackupRestoreSelectionManager.ManagerMode.kRestore)
            {
                if (isValid)
                {
                    isValid = _locationValidationProvider.Validate(Location.Trim(),
                        new List<ValidationRule> { new ValidationFolderExistsRead(null) });
                }
            }
            else if (mode == BackupRestoreSelectionManager.ManagerMode.kKMSRestore)
            {
                if (isValid)
                {
                    isValid = _locationValidationProvider.Validate(Location.Trim(),
                        new List<ValidationRule> {new ValidationFileExistsRead(null)});
                }

                // This check runs even when the earlier checks failed and ignores case. For
                // example, "store.KMS" passes, while "store.txt" marks the location invalid.
                if (!Location.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase) &&
                    !Location.EndsWith(".adb", StringComparison.InvariantCultureIgnoreCase) &&
                    !Location.EndsWith(".kms", StringComparison.InvariantCultureIgnoreCase) &&
                    !Location.EndsWith(".kmb", StringComparison.InvariantCultureIgnoreCase))
                {
                    _locationValidationProvider.Invalidate(UIStrings.InvalidKMSfile);
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Uses PasswordCtrlHelper.IsPasswordChanged: an unchanged box yields an empty
        /// SecureString, and a changed one yields the given value, or an empty one when it is null.
        /// </summary>
        private static SecureString GetPassword(SecureString getString)
        {
            if (!PasswordCtrlHelper.IsPasswordChanged(getString))
            {
                return new SecureString();
            }

            return getString ?? new SecureString();
        }

        /// <summary>
        /// Performs backup of NS Settings
        /// </summary>
        private async Task BackupNSSettings()
        {
            // The backup runs inside the busy dialog, and its outcome is stored in
            // _errorsDetected. The dialog is disposed before the success or error message appears.
            using (var bd = BusyDialog.Get(UIStrings.Backuping))
            {
                await bd.Execute(() =>
                {
                    PerformInstall backup = new PerformInstall();
                    _errorsDetected = !backup.BackupSettingsLight(SimWizardContext.Current.InstallManager.RecoveryContent);
                });
            }

            if (!_errorsDetected)
            {
                WPFUtils.ShowCreatedPackageDlg(UIStrings.NSBackupCompletedSuccessfully, UIStrings.OpenKMSPackageFolder, Location, null, null, null);
            }
            else
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.NS_BackupError, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
            }

            await TaskExtensions.Completed();
        }

        private bool RestoreKMSFile()
        {
            // The second argument is true when the page type lacks kInPlaceRestore. The access
            // password comes from the first loaded item, so at least one item must be loaded.
            bool result = _kmsManager.PerformRestore(Location, (Type & BackupSelectionViewModelType.kInPlaceRestore) == 0, Items[0].AssociatedItem.AccessPassword, out string resultingMsg);

            // The manager's message is shown only when it is non-empty, with an information icon
            // on success and an error icon on failure.
            if (!string.IsNullOrEmpty(resultingMsg))
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(resultingMsg, SimSkin.Current.AppName, MessageBoxButtons.OK, result ? MessageBoxIcon.Information : MessageBoxIcon.Error));
            }

            return result;
        }

        private bool BackupKMSFile()
        {
            // Leaves exactly one trailing separator: "D:\\out" and "D:\\out\\\\" both become
            // "D:\\out\\".
            Location = Location.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string resultingMessage;
            // On success the returned message is registered with the selection manager; on failure
            // the partly written export folder is cleaned up.
            if (_kmsManager.PerformBackup(Location, SecuredPassword, out resultingMessage))
            {
                _selectionManager.RegisterKMSBackup(resultingMessage);
                WPFUtils.ShowCreatedPackageDlg(UIStrings.KMSCompletedSuccessfully, UIStrings.OpenKMSPackageFolder, _kmsManager.ExportPath, null, null, null);
                return true;
            }

            SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.KMS_BacupError, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
            _kmsManager.CleanupKMSExportFolder();
            return false;
        }

        /// <summary>
        /// Password callback used while KMS restore items load. It prompts until the operation
        /// accepts a password and then returns that password. The first prompt asks for the store
        /// password; later prompts show the response's error text, or a generic invalid-store text
        /// when there is none. It returns null when the user chooses Ignore, or when a failed
        /// attempt ends with a result other than OK.
        /// </summary>
        private object KMSDecryptionRequiredOperation(Func<SecureString, object> operation, string file)
        {
            DialogResult dialogResult;
            bool clearMessage = true;
            string invalidArchiveMessage = string.Empty;

            do
            {
                SecureString pass = null;
                dialogResult = WPFUtils.ShowPasswordDlg(DecryptionPasswordDlgViewModelType.OkCancel, clearMessage ? UIStrings.PasswordForKMSStore : (string.IsNullOrEmpty(invalidArchiveMessage) ? UIStrings.InvalidKMSStore : invalidArchiveMessage), s =>
                {
                    pass = s;
                }, null, _parentDialogForPwdDlg as IWin32Window, _parentDialogForPwdDlg as Window);

                if (dialogResult == DialogResult.Ignore) return null;
                // Any result other than Ignore must have supplied a password through the callback.
                if (pass == null) throw new InvalidOperationException("password was not set.");

                try
                {
                    // The operation must return a KMSValidationResponse; any other type makes the
                    // cast throw, which is logged and rethrown.
                    KMSValidationResponse response = (KMSValidationResponse)operation(pass);

                    clearMessage = false;

                    if (response.Result)
                    {
                        return pass;
                    }
                    else
                    {
                        invalidArchiveMessage = response.ErrorMsg;
                    }
                }
                catch (Exception exception)
                {
                    LogActivity.ReportException("Failed to call operation.", exception);
                    throw;
                }
                
            } while (dialogResult == DialogResult.OK);

            return null;
        }

        /// <summary>
        /// Password callback used for data and KMS backup loads. Cached passwords are tried first.
        /// A result that FailureXML marks as a missing KMS encryption key moves on to the next
        /// password, and any other result, failures included, is returned together with the
        /// password that produced it.
        /// </summary>
        private object DecryptionRequiredOperation(Func<SecureString, object> operation, string file)
        {
            //Try all previously used passwords on the archive first!
            foreach (SecureString pass in _passwords)
            {
                try
                {
                    object result = operation(pass);

                    int errorCode;
                    if (BackupRestoreSelectionManager.FailureXML(result as string, out errorCode))
                    {
                        //Skip this password - KMS encryption key with the given name is missing.
                        if (errorCode == BackupRestoreSelectionManager.NFYSVR_E_KMS_ENCYRYPTION_KEY_MISSING)
                        {
                            continue;
                        }
                    }

                    return new BackupLoadingResponse { ResultingObject = result, Password = pass };
                }
                catch (Exception exception)
                {
                    LogActivity.ReportException("Failed to call operation.", exception);
                    throw;
                }
            }

            // After an earlier Skip All in this load, remaining entities fail silently without a
            // prompt.
            if (_skipFailedBackupEntities) return null;

            DialogResult dialogResult;

            do
            {
                SecureString pass = null;
                // The plural prompt text is used once any password is cached, and the file name
                // fills the message.
                dialogResult = WPFUtils.ShowPasswordDlg(DecryptionPasswordDlgViewModelType.OkSkipSkipAll,
                    string.Format(
                        _passwords.Any()
                            ? WpfBackupSelectionViewResources.DecryptionPasswordsRequest
                            : WpfBackupSelectionViewResources.DecryptionPasswordRequest, file), s =>
                        {
                            pass = s;
                        }, null, _parentDialogForPwdDlg as IWin32Window, _parentDialogForPwdDlg as Window);

                // Ignore skips only this entity, while None is Skip All and also sets the flag
                // that suppresses later prompts in the same load.
                if (dialogResult == DialogResult.Ignore) return null;

                if (dialogResult == DialogResult.None)
                {
                    _skipFailedBackupEntities = true;
                    return null;
                }

                if (pass == null) throw new InvalidOperationException("password was not set.");

                try
                {
                    object result = operation(pass);
                    int errorCode;
                    if (BackupRestoreSelectionManager.FailureXML(result as string, out errorCode))
                    {
                        //Skip the operation and ask for retry - KMS encryption key is missing. The user has to provide a different key.
                        if (BackupRestoreSelectionManager.NFYSVR_E_KMS_ENCYRYPTION_KEY_MISSING == errorCode)
                        {
                            // In a do-while, continue jumps to the loop condition, and
                            // dialogResult is OK here, so the user is prompted again for a
                            // different key.
                            continue;
                        }
                    }
                    // Only prompted passwords that worked are cached; a cached password that works
                    // is not added again.
                    _passwords.Add(pass);
                    return new BackupLoadingResponse { ResultingObject = result, Password = pass };
                }
                catch (Exception exception)
                {
                    LogActivity.ReportException("Failed to call operation.", exception);
                    throw;
                }

            } while (dialogResult == DialogResult.OK);

            return null;
        }

        /// <summary>
        /// True for data backup and KMS backup, which decides whether the Next label uses the
        /// backup or the restore text.
        /// </summary>
        private bool IsBackupOpModeSelected()
        {
            return SelectedMode.Equals(WpfBackupSelectionViewResources.rbBackup) || SelectedMode.Equals(WpfBackupSelectionViewResources.rbBackupKMS);
        }

        /// <summary>
        /// Anything that is not one of the first three strings, rbRestoreKMS included, maps to
        /// kKMSRestore.
        /// </summary>
        private BackupRestoreSelectionManager.ManagerMode GetOpMode()
        {
            if (SelectedMode.Equals(WpfBackupSelectionViewResources.rbBackup)) return BackupRestoreSelectionManager.ManagerMode.kBackup;
            if (SelectedMode.Equals(WpfBackupSelectionViewResources.rbRestore)) return BackupRestoreSelectionManager.ManagerMode.kRestore;
            if (SelectedMode.Equals(WpfBackupSelectionViewResources.rbBackupKMS)) return BackupRestoreSelectionManager.ManagerMode.kKMSBackup;
            return BackupRestoreSelectionManager.ManagerMode.kKMSRestore;
        }

        private async Task InitializeView()
        {
            // Last-used paths come from the registry. The data modes fall back to the repository
            // path, KMS backup has no fallback and may be null, and KMS restore falls back to the
            // last KMS backup folder. These are filled before SelectedMode is set, so
            // OperationChanged can prefill Location.
            _defaultLocationForMode[BackupRestoreSelectionManager.ManagerMode.kRestore] = new LocationForMode { Value = SimRegistry.GetSimSetting(SimConfigurationSetting.LastRestoreFolder) as string ?? _selectionManager.GetRepositoryPath(), Setting = SimConfigurationSetting.LastRestoreFolder };
            _defaultLocationForMode[BackupRestoreSelectionManager.ManagerMode.kBackup] = new LocationForMode { Value = SimRegistry.GetSimSetting(SimConfigurationSetting.LastBackupFolder) as string ?? _selectionManager.GetRepositoryPath(), Setting = SimConfigurationSetting.LastBackupFolder };
            _defaultLocationForMode[BackupRestoreSelectionManager.ManagerMode.kKMSBackup] = new LocationForMode { Value = SimRegistry.GetSimSetting(SimConfigurationSetting.LastKMSBackupFolder) as string, Setting = SimConfigurationSetting.LastKMSBackupFolder };
            _defaultLocationForMode[BackupRestoreSelectionManager.ManagerMode.kKMSRestore] = new LocationForMode { Value = SimRegistry.GetSimSetting(SimConfigurationSetting.LastKMSRestoreFolder) as string ?? SimRegistry.GetSimSetting(SimConfigurationSetting.LastKMSBackupFolder) as string, Setting = SimConfigurationSetting.LastKMSRestoreFolder };

            BackupViewBranding.AvailableOperations availableOperations = GetCurrentBranding(_type).Operations;

            Version actualVersion = Utils.GetActualSMPVersion(true);

            AvailableModes.Clear();

            // Data backup and data restore are offered only when the detected version is at least
            // Utils.Smp85Ru2Version and the branding allows them.
            if (actualVersion >= Utils.Smp85Ru2Version && (availableOperations & BackupViewBranding.AvailableOperations.DataBackup) == BackupViewBranding.AvailableOperations.DataBackup)
            {
                AvailableModes.Add(WpfBackupSelectionViewResources.rbBackup);
            }
            
            if (actualVersion >= Utils.Smp85Ru2Version && (availableOperations & BackupViewBranding.AvailableOperations.DataRestore) == BackupViewBranding.AvailableOperations.DataRestore)
            {
                AvailableModes.Add(WpfBackupSelectionViewResources.rbRestore);
            }

            if ((availableOperations & BackupViewBranding.AvailableOperations.KMSBackup) == BackupViewBranding.AvailableOperations.KMSBackup)
            {
                AvailableModes.Add(WpfBackupSelectionViewResources.rbBackupKMS);
            }

            if ((availableOperations & BackupViewBranding.AvailableOperations.KMSRestore) == BackupViewBranding.AvailableOperations.KMSRestore)
            {
                AvailableModes.Add(WpfBackupSelectionViewResources.rbRestoreKMS);
            }

            // Each branding entry allows at least one KMS operation, so the list is never empty; a
            // restore-only page, for example, gets only rbRestoreKMS. Setting the mode starts the
            // reload chain, and awaiting its tail waits for that reload before the items are
            // loaded once more and all bindings refreshed.
            SelectedMode = AvailableModes.First();
            await _operationChangedTask;

            await InitializeOperationMode();
            UpdateControls();
        }

        /// <summary>
        /// Re-announces every property that depends on the mode or the branding, then has each item
        /// refresh its own bindings.
        /// </summary>
        private void UpdateControls()
        {
            OnPropertyChanged("Location");
            OnPropertyChanged("IsLocationEnabled");
            OnPropertyChanged("ProductListLabel");
            OnPropertyChanged("NextEnabled");
            OnPropertyChanged("SelectedMode");
            OnPropertyChanged("AvailableModes");
            OnPropertyChanged("PasswordControlsVisible");
            OnPropertyChanged("DateVisibility");
            OnPropertyChanged("NextText");
            OnPropertyChanged("CancelText");
            OnPropertyChanged("CancelVisible");
            OnPropertyChanged("SkipVisible");
            OnPropertyChanged("BackVisible");
            OnPropertyChanged("InfoMessage");

            foreach (var item in Items)
            {
                item.UpdateControls();
            }
        }

        /// <summary>
        /// Masks the type to the three page-kind bits, so kBackupOnly combined with kCloseOnNext
        /// finds the backup-only entry. A type carrying none or several of those bits is not found
        /// and gets the kBackupRestore entry without legacy substitution. On older versions the
        /// legacy texts are written into the shared static entry, so the change lasts for later
        /// calls.
        /// </summary>
        internal static BackupViewBranding GetCurrentBranding(BackupSelectionViewModelType mode)
        {
            BackupViewBranding branding;
            if (_backupViewBranding.TryGetValue(mode & (BackupSelectionViewModelType.kBackupRestore | BackupSelectionViewModelType.kBackupOnly | BackupSelectionViewModelType.kRestoreOnly), out branding))
            {
                if (Utils.GetActualSMPVersion(true) < Utils.Smp85Ru2Version)
                {
                    if (!string.IsNullOrEmpty(branding.LegacyHelpText))
                    {
                        branding.HelpText = branding.LegacyHelpText;
                    }

                    if (!string.IsNullOrEmpty(branding.LegacyInfoMessage))
                    {
                        branding.InfoMessage = branding.LegacyInfoMessage;
                    }

                    if (!string.IsNullOrEmpty(branding.LegacyPageTitle))
                    {
                        branding.PageTitle = branding.LegacyPageTitle;
                    }

                    if (!string.IsNullOrEmpty(branding.LegacyGridLabel))
                    {
                        branding.GridLabel = branding.LegacyGridLabel;
                    }
                }

                return branding;
            }

            return _backupViewBranding[BackupSelectionViewModelType.kBackupRestore];
        }

        private string GetNextText()
        {
            BackupRestoreSelectionManager.ManagerMode mode = GetOpMode();
            BackupViewBranding branding = GetCurrentBranding(_type);
          
            // On a backup/restore page, a KMS mode runs its operation on this page, so the button
            // reads CreateBackup or Restore. Otherwise it uses the branding's backup or restore
            // Next text.
            if ((_type & BackupSelectionViewModelType.kBackupRestore) == BackupSelectionViewModelType.kBackupRestore &&
                (mode == BackupRestoreSelectionManager.ManagerMode.kKMSBackup || mode == BackupRestoreSelectionManager.ManagerMode.kKMSRestore))
            {
                return IsBackupOpModeSelected() ? WpfBackupSelectionViewResources.CreateBackup : WpfBackupSelectionViewResources.Restore;
            }

            return IsBackupOpModeSelected() ? branding.NextTextBackup : branding.NextTextRestore;
        }

        /// <summary>
        /// The mode is read once before the work starts. The busy dialog is stored first so the
        /// password callbacks can own their prompts. Inside the dialog the manager is reset for the
        /// mode, backup-only pages disable a provider group, and items are loaded from Location
        /// with the callback that matches the mode. The item list is rebuilt after the dialog
        /// closes.
        /// </summary>
        private async Task InitializeOperationMode()
        {
            BackupRestoreSelectionManager.ManagerMode mode = GetOpMode();

            using (var bd = BusyDialog.Get(UIStrings.LoadingBackups))
            {
                _parentDialogForPwdDlg = bd.Dialog;
                await bd.Execute(() =>
                {
                    _selectionManager.Initialize(mode);

                    if ((Type & BackupSelectionViewModelType.kBackupOnly) == BackupSelectionViewModelType.kBackupOnly)
                    {
                        _selectionManager.RegisterDisabledProvider(BackupRestoreSelectionManager.SMFDataProvidersGroup,
                            UIStrings.NotForInstallUpgrade);
                    }

                    if (mode == BackupRestoreSelectionManager.ManagerMode.kKMSRestore)
                    {
                        _selectionManager.GetBackupRestoreItems(Location, KMSDecryptionRequiredOperation);
                    }
                    else
                    {
                        _selectionManager.GetBackupRestoreItems(Location, DecryptionRequiredOperation);
                    }
                });
            }

            LoadBackupRestoreItems();
        }

        /// <summary>
        /// Loads all backup/restore entities for currently opened backup
        /// </summary>
        private void LoadBackupRestoreItems()
        {
            // Rebuilding clears the previous selection items, and resetting the Skip All flag
            // means the next load prompts again.
            Items.Clear();
            _skipFailedBackupEntities = false;

            foreach (BackupRestoreEntity entity in _selectionManager._loadedEntities)
            {
                // Each item starts with the manager's selection state and whether it may be
                // selected, and reports changes through OnProductItemSelectionChanged.
                Items.Add(new BackupRestoreItem(entity, _selectionManager.IsItemSelected(entity), OnProductItemSelectionChanged, entity.Selectable));
            }
        }

        /// <summary>
        /// Notification handler invoked when item selection state has chagned
        /// </summary>
        private bool OnProductItemSelectionChanged(BackupRestoreEntity item, bool selected, bool processAll)
        {
            // The manager receives the full entity list, because selecting or clearing one entity
            // may change others. Every item is then refreshed from the manager, and the change is
            // always accepted.
            if (selected)
            {
                _selectionManager.ItemSelected(item, processAll, Items.Select(obj => obj.AssociatedItem).ToArray());
            }
            else
            {
                _selectionManager.ItemUnSelected(item, processAll, Items.Select(obj => obj.AssociatedItem).ToArray());
            }

            RecalculateItemsSelection();

            return true;
        }

        /// <summary>
        /// Fixes selection for all items
        /// </summary>
        private void RecalculateItemsSelection(bool triggerProprtyChangeNotification = true)
        {
            // Both the selected state and whether selection is allowed are re-read from the
            // manager. With the flag false the values change without any notification.
            foreach (BackupRestoreItem item in Items)
            {
                item.SetEntrySelected(_selectionManager.IsItemSelected(item.AssociatedItem));
                item.SetSelectionAllowed(_selectionManager.IsItemSelectionEnabled(item.AssociatedItem));
                if (triggerProprtyChangeNotification)
                {
                    item.UpdateControls();
                }
            }

            if (triggerProprtyChangeNotification)
            {
                OnPropertyChanged("NextEnabled");
                OnPropertyChanged("Items");
            }
        }

        #region Implementation of INotifyPropertyChanged

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The change is raised only when a listener is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
