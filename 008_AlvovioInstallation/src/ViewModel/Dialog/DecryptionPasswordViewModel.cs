/*
 * Backs a dialog that asks for a decryption password and reports the user's choice through
 * DialogResult. OK accepts the password only if it is non-empty, passes it to the SetSelectedPass
 * callback and closes with OK. Skip closes with Ignore and Skip All closes with None. Type
 * controls whether Skip All is visible and whether the other button reads Skip or Cancel. Type
 * must be set before Loaded runs, because Loaded raises the change events the view uses to read
 * it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Controls;
using Alvovio.Installation.WPF.Controls.ValidationProviderControl;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel.Dialog {
    internal sealed class DecryptionPasswordViewModel : DialogViewModelBase {
        internal DecryptionPasswordDlgViewModelType Type { get; set; }

        public override event PropertyChangedEventHandler PropertyChanged;
        public SIMCommand OKCommand { get; private set; }
        public SIMCommand SkipCommand { get; private set; }
        public SIMCommand SkipAllCommand { get; private set; }
        /// <summary>
        /// The validation provider holds a single empty-value rule. It is exposed to the view only
        /// as an object through PasswordValidationProvider.
        /// </summary>
        readonly ValidationProvider _passwordValidationProvider = new ValidationProvider(new ValidationRuleEmpty(null));
        /// <summary>
        /// Optional callback that receives the accepted password. It is invoked only when OK passes
        /// validation.
        /// </summary>
        public Action<SecureString> SetSelectedPass { get; set; }

        public string ErrorMessage { get; set; }
        public SecureString SecuredPassword { get; set; }
        /// <summary>
        /// Skip All is shown only for the OkSkipSkipAll type and collapsed for every other type.
        /// </summary>
        public Visibility SkipAllVisible {
            get { return Type == DecryptionPasswordDlgViewModelType.OkSkipSkipAll ? Visibility.Visible : Visibility.Collapsed; }
        }
        /// <summary>
        /// Uses the same type test as SkipAllVisible: with Skip All present the button reads Skip,
        /// otherwise it reads Cancel.
        /// </summary>
        public string SkipText {
            get { return Type == DecryptionPasswordDlgViewModelType.OkSkipSkipAll ? Alvovio.Installation.WPF.Dialog.DecryptionPassword.DecryptionPasswordDlgResources.winButtonSkip : Alvovio.Installation.WPF.Dialog.DecryptionPassword.DecryptionPasswordDlgResources.winButtonCancel; }
        }
        public object PasswordValidationProvider { get { return _passwordValidationProvider; } }

        public DecryptionPasswordViewModel() {
            // Ignore is the default, so a dialog closed without pressing any button reports the
            // same result as Skip.
            DialogResult = DialogResult.Ignore;
            OKCommand = new SIMCommand(OKButtonPressed);
            SkipCommand = new SIMCommand(SkipButtonPressed);
            SkipAllCommand = new SIMCommand(SkipAllButtonPressed);
        }

        public async Task OKButtonPressed() {
            // Only emptiness is checked here. A zero-length password is validated as an empty
            // string, while any other length is validated as the fixed non-empty text "dummy".
            // When validation fails, the dialog stays open and DialogResult keeps its previous
            // value.
            if (_passwordValidationProvider.Validate(GetPassword(SecuredPassword).Length == 0 ? string.Empty : "dummy")) {
                DialogResult = DialogResult.OK;
                if (SetSelectedPass != null) {
                    SetSelectedPass(SecuredPassword);
                }
                Close();
            }
            await TaskExtensions.Completed();
        }

        public async Task SkipButtonPressed() {
            DialogResult = DialogResult.Ignore;
            Close();
            await TaskExtensions.Completed();
        }

        public async Task SkipAllButtonPressed() {
            // None keeps Skip All distinct from a single Skip, which reports Ignore.
            DialogResult = DialogResult.None;
            Close();
            await TaskExtensions.Completed();
        }
        public override async Task Init() {
            await TaskExtensions.Completed();
        }

        public override async Task Loaded() {
            // These properties raise no events when set, so the current error text, button label
            // and Skip All visibility reach the view only through these calls.
            OnPropertyChanged("ErrorMessage");
            OnPropertyChanged("SkipText");
            OnPropertyChanged("SkipAllVisible");
            await TaskExtensions.Completed();
        }

        public override async Task Unloaded() {
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Returns an empty SecureString when the password control reports no change, and also when
        /// the value is null. Otherwise it returns the given instance itself.
        /// </summary>
        static SecureString GetPassword(SecureString getString) {
            if (!PasswordCtrlHelper.IsPasswordChanged(getString)) {
                return new SecureString();
            }
            return getString ?? new SecureString();
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
