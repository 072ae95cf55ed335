/*
 * Backs the wizard page where email notification settings are entered, tested and written back to
 * the shared install configuration. Loaded copies values from the configuration's parameters into
 * the backing fields. OKButtonPressed validates them and writes them back before moving the wizard
 * forward. SendTestEmail sends one message with the current, unsaved values behind a busy dialog.
 * Most setters call ContentChanged, which recomputes SendButtonEnabled from the address, server
 * and port fields plus the enabled flag. Init must run before OK or Cancel, since both call the
 * navigation delegate it stores.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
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
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Controls;
using Alvovio.Installation.WPF.Controls.ValidationProviderControl;
using Alvovio.Installation.WPF.Dialog.EmailSettings;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel.Dialog
{
    public class EmailSettingsViewModel : IViewModel<DefaultViewModelType>
    {
        #region Fields and Properties

        /// <summary>
        /// Set only by Init; OKButtonPressed and CancelButtonPressed invoke it, so it must be
        /// assigned before either command runs.
        /// </summary>
        private Action<WizardStepEventArgs> _navigateWizard;
        private bool _emailSettingsEnabled;
        private string _smtpTo;
        private string _smtpFrom;
        private string _smtpServer;
        /// <summary>
        /// Kept as text so the bound field holds what the user typed; it becomes an integer only
        /// when sending (Convert.ToInt32) or saving (int.Parse).
        /// </summary>
        private string _smtpPort;
        private bool _smtpEnableSsl;
        private string _smtpUser;
        /// <summary>
        /// Holds either the user's input or, after Loaded, a replacement value that stands for an
        /// already stored password; GetUserPassword tells these apart.
        /// </summary>
        private SecureString _securedPassword;

        /// <summary>
        /// Plain auto-property with no change notification of its own; ContentChanged sets it and
        /// raises PropertyChanged for it explicitly.
        /// </summary>
        public bool SendButtonEnabled { get; set; }

        public bool EmailSettingsEnabled
        {
            get
            {
                return _emailSettingsEnabled;
            }
            set
            {
                _emailSettingsEnabled = value;
                ContentChanged();
            }
        }

        public string ToAddress
        {
            get
            {
                if (!string.IsNullOrEmpty(_smtpTo))
                {
                    return _smtpTo.Trim();
                }

                return string.Empty;
            }
            set
            {
                _smtpTo = value;
                ContentChanged();
            }
        }

        public string FromAddress
        {
            get
            {
                if (!string.IsNullOrEmpty(_smtpFrom))
                {
                    return _smtpFrom.Trim();
                }

                return string.Empty;
            }
            set
            {
                _smtpFrom = value;
                ContentChanged();
            }
        }

        /// <summary>
        /// Same trimming rule as the address properties; a null or empty server reads as an empty
        /// string, which keeps SendButtonEnabled false.
        /// </summary>
        public string SMTPServer
        {
            get
            {
                if (!string.IsNullOrEmpty(_smtpServer))
                {
                    return _smtpServer.Trim();
                }

                return string.Empty;
            }
            set
            {
                _smtpServer = value;
                ContentChanged();
            }
        }

        public string SMTPPort
        {
            get
            {
                return _smtpPort;
            }
            set
            {
                // Input passes through a helper before it is stored; whatever it returns is the
                // text that later feeds Convert.ToInt32 and int.Parse.
                _smtpPort = WpfControlUtils.EnsureContentIsNumeric(value);
                ContentChanged();
            }
        }

        public bool SMTPEnableSSL
        {
            get
            {
                return _smtpEnableSsl;
            }
            set
            {
                _smtpEnableSsl = value;
                ContentChanged();
            }
        }

        /// <summary>
        /// Unlike the other text fields, neither this setter nor the SecuredPassword setter calls
        /// ContentChanged, because user name and password take no part in enabling the send button.
        /// </summary>
        public string SMTPUser
        {
            get
            {
                return _smtpUser.Trim();
            }
            set
            {
                _smtpUser = value;
            }
        }

        public SecureString SecuredPassword
        {
            get
            {
                return _securedPassword;
            }
            set
            {
                _securedPassword = value;
            }
        }

        public object ToAddressValidationProvider
        {
            get { return _toAddressValidationProvider; }
        }

        /// <summary>
        /// Each field gets its own provider so its validation state stays separate; the getters
        /// expose them typed as object for binding.
        /// </summary>
        private readonly ValidationProvider _toAddressValidationProvider = new ValidationProvider(new ValidationRuleEmailAddress(null, null));

        public object FromAddressValidationProvider
        {
            get { return _fromAddressValidationProvider; }
        }

        private readonly ValidationProvider _fromAddressValidationProvider = new ValidationProvider(new ValidationRuleEmailAddress(null, null));

        public object SMTPServerValidationProvider
        {
            get { return _serverAddressValidationProvider; }
        }

        private readonly ValidationProvider _serverAddressValidationProvider = new ValidationProvider(new ValidationRuleEmpty(null));

        public object SMTPPortValidationProvider
        {
            get { return _portValidationProvider; }
        }

        /// <summary>
        /// The port provider is built with the bounds 1 and 65535.
        /// </summary>
        private readonly ValidationProvider _portValidationProvider = new ValidationProvider(new ValidationRuleRangedInteger(null, 1, 65535));

        public SIMCommand OKCommand { get; private set; }

        public SIMCommand CancelCommand { get; private set; }

        public SIMCommand SendTestEmailCommand { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Wires the three commands to their async handlers; no configuration is read here, that
        /// happens in Loaded.
        /// </summary>
        public EmailSettingsViewModel()
        {
            OKCommand = new SIMCommand(OKButtonPressed);
            CancelCommand = new SIMCommand(CancelButtonPressed);
            SendTestEmailCommand = new SIMCommand(SendTestEmail);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Pairs with PopulateNsConfigureParameters: when a stored password exists, Loaded puts a
        /// replacement value into SecuredPassword, and while that value is unchanged the stored
        /// password is returned instead of the replacement.
        /// </summary>
        private SecureString GetUserPassword()
        {
            // If the user did not change the placeholder password, the stored password is used.
            // Otherwise, we provide the user input password.
            if (!PasswordCtrlHelper.IsPasswordChanged(SecuredPassword))
            {
                return SimWizardContext.Current.InstallManager.ConfigParams.SmtpPassword;
            }

            // A changed but null password becomes an empty SecureString, so this branch never
            // returns null.
            return SecuredPassword ?? new SecureString();
        }

        #endregion

        #region Commands

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Int32.TryParse",
            Justification = "Reviewed. Suppression is OK here.")]
        public async Task SendTestEmail()
        {
            SendMail mail = new SendMail();
            bool bSendSucceeded = false;

            // show busy dialog while sending test email
            using (var bd = BusyDialog.Get(Alvovio.Installation.WPF.Dialog.EmailSettings.EmailSettingsViewResources.labelSendingEmail, BusyDialogType.Default))
            {
                // The send runs inside the busy dialog's Execute; its result is captured into
                // bSendSucceeded, which is read only after the using block has disposed the
                // dialog.
                await bd.Execute(() =>
                {
                    // Uses the current field values, not the saved configuration; the subject is
                    // formatted with the app name and the body with the server name, and an
                    // untouched password placeholder sends the stored password.
                    bSendSucceeded = mail.Send(
                    ToAddress,
                    FromAddress,
                    string.Format(UIStrings.Test_Email_Header, SimSkin.Current.AppName),
                    string.Format(UIStrings.Test_Email_Body, SimSkin.Current.AppServerName),
                    SMTPServer,
                    Convert.ToInt32(SMTPPort),
                    SMTPUser,
                    Utils.GetPassword(GetUserPassword()),
                    SMTPEnableSSL
                    );
                });
            }
            // Reports the outcome in a message box captioned with the app name: a hand icon on
            // failure, an asterisk icon on success.
            if (!bSendSucceeded)
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(
                                    UIStrings.Test_Email_Failed,
                                    SimSkin.Current.AppName,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Hand)
                                    );
            }
            else
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(
                                    UIStrings.Test_Email_Sent,
                                    SimSkin.Current.AppName,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk)
                                    );
            }
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Read thru entered values and update <see cref="NsConfigureParameters"/> object in <see cref="SimWizardContext"/>
        /// </summary>
        /// <returns></returns>
        public async Task OKButtonPressed()
        {
            // When email is enabled and any field fails, the handler returns without saving or
            // navigating, so the user stays on the page.
            if (!ValidateInput())
                return;

            // Writing the configuration before navigating means the next step, or a later Loaded
            // on this page, sees the values just entered.
            UpdateNsConfigureParameters(SimWizardContext.Current.InstallManager.ConfigParams);

            _navigateWizard(WizardStepEventArgs.Next);

            await TaskExtensions.Completed();
        }

        public async Task CancelButtonPressed()
        {
            // Leaves the page without writing anything to the configuration.
            _navigateWizard(WizardStepEventArgs.Cancel);
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// We take our values from  <see cref="NsConfigureParameters"/> object in <see cref="SimWizardContext"/>. At
        /// this moment, values might have already input by user or not (depending if user went Previous button)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public async Task Loaded(DefaultViewModelType type)
        {
            // Fills the backing fields directly, bypassing the setters, so nothing fires during
            // population; the calls below then announce every bound property.
            PopulateNsConfigureParameters(SimWizardContext.Current.InstallManager.ConfigParams);

            OnPropertyChanged(nameof(SecuredPassword));
            OnPropertyChanged(nameof(SMTPUser));
            OnPropertyChanged(nameof(SMTPServer));
            OnPropertyChanged(nameof(SMTPPort));
            OnPropertyChanged(nameof(SMTPEnableSSL));

            OnPropertyChanged(nameof(FromAddress));
            OnPropertyChanged(nameof(ToAddress));
            OnPropertyChanged(nameof(EmailSettingsEnabled));
            OnPropertyChanged(nameof(SendButtonEnabled));

            // These names are raised as strings for bindings that depend on them.
            OnPropertyChanged("ToAddressEmptySignVisible");
            OnPropertyChanged("FromAddressEmptySignVisible");
            OnPropertyChanged("SMTPServerEmptySignVisible");
            OnPropertyChanged("SMTPPortEmptySignVisible");

            // Recomputes SendButtonEnabled from the freshly loaded fields, since the direct field
            // writes skipped the setters that normally do it.
            ContentChanged();

            await TaskExtensions.Completed();
        }

        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        #endregion

        #region Interface IViewModel

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        #endregion

        #region Private Methods
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ContentChanged()
        {
            // To, From, server and port must all be non-empty and email must be enabled; e.g. with
            // every field filled but EmailSettingsEnabled false, the button stays disabled.
            SendButtonEnabled = !string.IsNullOrEmpty(ToAddress) && !string.IsNullOrEmpty(FromAddress) && !string.IsNullOrEmpty(SMTPServer) &&
                                !string.IsNullOrEmpty(SMTPPort) && EmailSettingsEnabled;

            OnPropertyChanged(nameof(SendButtonEnabled));
        }


        /// <summary>
        /// Validate input from user of : ToAddress, FromAddress, ServerAddress, ServerPort
        /// </summary>
        /// <returns></returns>
        private bool ValidateInput()
        {
            // With email disabled nothing is checked, because UpdateNsConfigureParameters then
            // writes blank values anyway.
            if (!EmailSettingsEnabled)
                return true;

            // Every provider is run even after an earlier failure, rather than stopping at the
            // first invalid field.
            bool valid = _toAddressValidationProvider.Validate(ToAddress);

            if (!_fromAddressValidationProvider.Validate(FromAddress))
                valid = false;

            if (!_serverAddressValidationProvider.Validate(SMTPServer))
                valid = false;

            if (!_portValidationProvider.Validate(SMTPPort))
                valid = false;

            return valid;
        }

        private void UpdateNsConfigureParameters(NsConfigureParameters nsparams)
        {
            nsparams.ConfigEmail = EmailSettingsEnabled;

            // if email settings is not enable, we need to write EMPTY information into NsConfigure file
            if (EmailSettingsEnabled)
            {
                // OKButtonPressed calls this method only after ValidateInput has run the port text
                // through its ranged-integer provider, which int.Parse below depends on.
                nsparams.ToAddress = ToAddress;
                nsparams.FromAddress = FromAddress;
                nsparams.SmtpServer = SMTPServer;
                nsparams.SmtpPort = int.Parse(SMTPPort);
                nsparams.SmtpUserName = SMTPUser;
                // Either the stored password, if the placeholder was left untouched, or the newly
                // typed one.
                nsparams.SmtpPassword = GetUserPassword();
                nsparams.SmtpEnableSsl = SMTPEnableSSL;
            }
            else
            {
                nsparams.ToAddress = string.Empty;
                nsparams.FromAddress = string.Empty;
                nsparams.SmtpServer = string.Empty;
                // Disabled settings are reset to blank addresses, server and user, port 25, no SSL
                // and an empty password, whatever was typed on the page.
                nsparams.SmtpPort = 25;
                nsparams.SmtpUserName = string.Empty;
                nsparams.SmtpPassword = new SecureString();
                nsparams.SmtpEnableSsl = false;
            }
        }

        private void PopulateNsConfigureParameters(NsConfigureParameters nsparams)
        {
            // Null addresses, server and user become empty strings, so the trimming getters never
            // get null from a loaded configuration.
            _smtpTo = nsparams.ToAddress ?? string.Empty;
            // An empty stored sender address falls back to a default from the UI string resources.
            _smtpFrom = !string.IsNullOrEmpty(nsparams.FromAddress) ? nsparams.FromAddress : UIStrings.Default_NS_FromEmailAddress;

            // SMTP parameters
            _smtpServer = nsparams.SmtpServer ?? string.Empty;
            // Invariant culture writes digits only, e.g. 587 becomes "587", matching what
            // int.Parse later reads back.
            _smtpPort = nsparams.SmtpPort.ToString(CultureInfo.InvariantCulture);
            _smtpUser = nsparams.SmtpUserName ?? string.Empty;
            _smtpEnableSsl = nsparams.SmtpEnableSsl;

            // Only a non-empty stored password gets a replacement; otherwise SecuredPassword keeps
            // whatever it held before.
            if (nsparams.SmtpPassword != null && nsparams.SmtpPassword.Length > 0)
            {
                SecuredPassword = PasswordCtrlHelper.GetPasswordReplacement();
            }

            // Assigned to the field, not the property, so the send-button update is left to the
            // ContentChanged call at the end of Loaded.
            _emailSettingsEnabled = nsparams.ConfigEmail;
        }

        #endregion
    }
}
