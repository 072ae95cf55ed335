/*
 * Runs one KMS key operation per Next: backup writes the keys to a package in a chosen folder
 * under the typed password, restore reads them from a chosen file. The page type is a set of flags
 * read in several places: kKMSKeysRestoreOnly turns off backup, kKMSKeysInPlaceRestore changes a
 * restore argument, kKMSKeysCloseOnNext ends the wizard after success, and the mode flags pick the
 * title. Loaded resets passwords and mode, and the Backup setter in turn resets Location, so the
 * fields match the chosen mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Forms;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Model;
using Alvovio.Installation.UI.Win32;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Controls.ValidationProviderControl;
using Alvovio.Installation.WPF.View.KMSView;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel
{
    /// <summary>
    /// KMS key page: backs the encryption keys up to a password-protected package in a folder,
    /// or restores them from a package file, as the page type allows (the KMS part of
    /// BackupSelectionViewModel, flag for flag).
    /// </summary>
    public sealed class KMSViewModel : IViewModel<KMSViewModelType>
    {
        internal class KMSViewBranding
        {
            internal string PageTitle { get; set; }
        }

        private static readonly Dictionary<KMSViewModelType, KMSViewBranding> _kmsViewBranding = new Dictionary<KMSViewModelType, KMSViewBranding>
        {
            { KMSViewModelType.kKMSKeysBackupRestore, new KMSViewBranding { PageTitle = WpfKMSViewResources.titleBackupRestore } },
            { KMSViewModelType.kKMSKeysBackupOnly, new KMSViewBranding { PageTitle = WpfKMSViewResources.titleBackup } },
            { KMSViewModelType.kKMSKeysRestoreOnly, new KMSViewBranding { PageTitle = WpfKMSViewResources.titleRestore } },
        };

        /// <summary>
        /// Performs backup and restore; after a backup its ExportPath is the package location shown
        /// to the user.
        /// </summary>
        private readonly KMSManager _kmsManager = new KMSManager();
        /// <summary>
        /// Location and password are checked through Validate in Next; the confirm provider is only
        /// ever invalidated, on a mismatch.
        /// </summary>
        private readonly ValidationProvider _locationValidationProvider = new ValidationProvider(new ValidationRuleEmpty(null));
        private readonly ValidationProvider _passwordValidationProvider = new ValidationProvider(new ValidationRuleEmpty(null));
        private readonly ValidationProvider _confirmPasswordValidationProvider = new ValidationProvider(new ValidationRuleEmpty(null));
        private Action<WizardStepEventArgs> _navigateWizard;
        private KMSViewModelType _type;
        private bool _backup;

        public KMSViewModel()
        {
            NextCommand = new SIMCommand(Next);
            BackCommand = new SIMCommand(Back);
            CancelCommand = new SIMCommand(Cancel);
            SkipCommand = new SIMCommand(Skip);
            BrowseCommand = new SIMCommand(Browse);
        }

        public SIMCommand NextCommand { get; private set; }
        public SIMCommand BackCommand { get; private set; }
        public SIMCommand CancelCommand { get; private set; }
        public SIMCommand SkipCommand { get; private set; }
        public SIMCommand BrowseCommand { get; private set; }

        public object LocationValidationProvider => _locationValidationProvider;
        public object PasswordValidationProvider => _passwordValidationProvider;
        public object ConfirmPasswordValidationProvider => _confirmPasswordValidationProvider;

        public string Location { get; set; }
        public SecureString SecuredPassword { get; set; }
        public SecureString ConfirmSecuredPassword { get; set; }

        /// <summary>
        /// Backup chosen (radio button); restore otherwise.
        /// </summary>
        public bool Backup
        {
            get { return _backup; }
            set
            {
                _backup = value;
                // Switching modes replaces Location: backup starts from the manager's export
                // location, restore from an empty path, so a folder chosen for backup is never
                // carried over as a restore file.
                Location = _backup ? KMSManager.GetExportLocation() : string.Empty;
                OnPropertyChanged();
                OnPropertyChanged("Location");
            }
        }

        /// <summary>
        /// Backup is offered unless the kKMSKeysRestoreOnly bit is set, whatever other flags
        /// accompany it.
        /// </summary>
        public bool BackupAllowed => (_type & KMSViewModelType.kKMSKeysRestoreOnly) == 0;

        /// <summary>
        /// Masks off every flag but the three mode flags before the lookup, so extras such as
        /// kKMSKeysCloseOnNext don't block a match; kKMSKeysBackupOnly with kKMSKeysCloseOnNext
        /// looks up kKMSKeysBackupOnly. A value not in the table gets the backup-and-restore title.
        /// </summary>
        internal static KMSViewBranding GetCurrentBranding(KMSViewModelType mode)
        {
            KMSViewBranding branding;
            return _kmsViewBranding.TryGetValue(mode & (KMSViewModelType.kKMSKeysBackupRestore | KMSViewModelType.kKMSKeysBackupOnly | KMSViewModelType.kKMSKeysRestoreOnly), out branding)
                ? branding
                : _kmsViewBranding[KMSViewModelType.kKMSKeysBackupRestore];
        }

        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        public async Task Loaded(KMSViewModelType type)
        {
            _type = type;
            SecuredPassword = new SecureString();
            ConfirmSecuredPassword = new SecureString();
            // Restore-only pages start in restore mode, all others in backup mode; the setter also
            // sets Location.
            Backup = BackupAllowed;
            OnPropertyChanged("BackupAllowed");
            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        public async Task Next()
        {
            // The password is checked only if the location passes, since || stops at the first
            // failure; either failure keeps the page open.
            if (!_locationValidationProvider.Validate(Location) || !_passwordValidationProvider.Validate(Plain(SecuredPassword)))
            {
                return;
            }
            // A backup package's password is typed twice.
            if (Backup && Plain(SecuredPassword) != Plain(ConfirmSecuredPassword))
            {
                _confirmPasswordValidationProvider.Invalidate(UIStrings.Password_Mismatch_Error);
                return;
            }

            string message;
            bool result;
            using (var bd = BusyDialog.Get(Backup ? UIStrings.KMSKeyBackup : UIStrings.KMSKeyRestore))
            {
                bool done = false;
                string resultingMessage = null;
                await bd.Execute(() =>
                {
                    // The lambda writes captured locals, read after Execute returns. Backup
                    // normalizes the folder to end in exactly one separator, so C:\Keys and
                    // C:\Keys\ both become C:\Keys\; restore's second argument is true unless
                    // kKMSKeysInPlaceRestore is set.
                    done = Backup
                        ? _kmsManager.PerformBackup(Location.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, SecuredPassword, out resultingMessage)
                        : _kmsManager.PerformRestore(Location, (_type & KMSViewModelType.kKMSKeysInPlaceRestore) == 0, SecuredPassword, out resultingMessage);
                });
                result = done;
                message = resultingMessage;
            }

            // A successful backup shows the package dialog at ExportPath; otherwise a non-empty
            // message is shown in a box, as the generic KMS_BacupError text for a backup and as
            // the manager's own text for a restore, with an information icon on success and an
            // error icon on failure.
            if (Backup && result)
            {
                WPFUtils.ShowCreatedPackageDlg(UIStrings.KMSCompletedSuccessfully, UIStrings.OpenKMSPackageFolder, _kmsManager.ExportPath);
            }
            else if (!string.IsNullOrEmpty(message))
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(Backup ? UIStrings.KMS_BacupError : message, SimSkin.Current.AppName, MessageBoxButtons.OK, result ? MessageBoxIcon.Information : MessageBoxIcon.Error));
            }
            // On failure the page stays open so the input can be changed and the operation
            // retried.
            if (!result)
            {
                return;
            }

            // A page flagged kKMSKeysCloseOnNext closes the wizard after the operation.
            await Task.Run(() => _navigateWizard((_type & KMSViewModelType.kKMSKeysCloseOnNext) != 0 ? WizardStepEventArgs.Close : WizardStepEventArgs.Next));
        }

        public async Task Back()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Back));
        }

        public async Task Cancel()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Cancel));
        }

        public async Task Skip()
        {
            // Moves on without running any operation.
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
        }

        public async Task Browse()
        {
            // Backup needs a folder and starts browsing at the current Location; restore needs a
            // package file. Cancelling either dialog returns before Location changes.
            if (Backup)
            {
                FolderBrowseDialog fbd = new FolderBrowseDialog { Path = Location };
                if (fbd.ShowDialog() != DialogResult.OK) return;
                Location = fbd.Path;
            }
            else
            {
                OpenFileDialog ofd = new OpenFileDialog();
                if (ofd.ShowDialog() != DialogResult.OK) return;
                Location = ofd.FileName;
            }
            OnPropertyChanged("Location");
            await TaskExtensions.Completed();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Turns a SecureString into a plain string through NetworkCredential so passwords can be
        /// validated and compared; null gives an empty string.
        /// </summary>
        private static string Plain(SecureString password)
        {
            return password == null ? string.Empty : new System.Net.NetworkCredential(string.Empty, password).Password;
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
