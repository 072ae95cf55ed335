/*
 * Drives a wizard step that collects the server account credentials, the web site, the
 * certificate, the ports and the email settings for a web configuration. Loaded loads local web
 * site data behind a busy dialog, fills the site list and copies saved values from the shared
 * install config params. It then selects a site, which rebuilds the certificate list and works out
 * the HTTPS state and which controls are enabled. Next validates the input and checks the
 * credentials off the UI thread; in install mode it also checks the certificate and ports, writes
 * the values back into the config params and applies the certificate before moving on. Init must
 * supply the navigation callback before Next, Back or Cancel run. Many setters write backing
 * fields directly, and helper methods then raise PropertyChanged for the bound properties in
 * batches.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using static AIM_InstallReadinessCheck.IrcIISManagement;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Controls;
using Alvovio.Installation.WPF.Controls.ValidationProviderControl;
using Alvovio.Installation.WPF.Dialog.EmailSettings;
using Alvovio.Installation.WPF.View.NSSettingsView;
using static Alvovio.Installation.UserInfoValidation;
using IPromptDialog = Alvovio.Installation.IPromptDialog;
using MessageBoxSIM = Alvovio.Installation.MessageBoxSIM;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBox = System.Windows.MessageBox;
using TaskExtensions = Alvovio.Installation.Helpers.TaskExtensions;

namespace Alvovio.Installation.ViewModel
{
    public class NSSettingsViewModel : IViewModel<NSSettingsViewModelType>, INotifyPropertyChanged
    {
        /// <summary>
        /// Key of the pseudo item meaning "create a new certificate". PopulateCertificateDropdown
        /// always inserts it at index 0, and selecting it makes the FQDN section visible.
        /// </summary>
        private const string AutoGenerateCertificateKey = "32478ff8-5ef3-4ecb-a77a-b84c80ac89ab";

        /// <summary>
        /// Holds the loaded web site and certificate data; every site lookup in this class goes
        /// through it by friendly name.
        /// </summary>
        private readonly NSSettingsManager _manager = new NSSettingsManager();
        private readonly ObservableCollection<string> _webSites = new ObservableCollection<string>();
        private readonly ObservableCollection<CertificateItem> _certificates = new ObservableCollection<CertificateItem>();

        private Action<WizardStepEventArgs> _navigateWizard;
        private NSSettingsViewModelType _type;
        /// <summary>
        /// Starts as an item with an empty key and no certificate, so the selection is non-null
        /// until the first site selection replaces it.
        /// </summary>
        private CertificateItem _selectedCertificateItem = new CertificateItem(string.Empty, string.Empty, string.Empty, null);
        private string _selectedWebSite;
        /// <summary>
        /// Set directly in several places without notification; the FQDNSectionVisible change is
        /// raised afterwards by the setter of SelectedCertificateItem or by InitializeControls.
        /// </summary>
        private bool _fqdnSectionVisible;
        private bool _requireHttps;
        private string _sslPort;
        private string _uhsPort;
        private bool _uhsSectionVisible;
        private string _resolvedDomainUserName;
        private SecureString _securedPassword;
        private string _userName;

        /// <summary>
        /// Each input has its own provider, so ValidateInput can flag every bad field
        /// independently. Both port rules accept integers from 1 to 65535, so "0" or "70000" fails.
        /// </summary>
        private readonly ValidationProvider _userNameValidationProvider = new ValidationProvider(new ValidationRuleUserName());
        private readonly ValidationProvider _passwordValidationProvider = new ValidationProvider(new ValidationRuleEmpty());
        private readonly ValidationProvider _fqdnValidationProvider = new ValidationProvider(new ValidationRuleEmpty());
        private readonly ValidationProvider _uhsPortValidationProvider = new ValidationProvider(new ValidationRuleRangedInteger(WpfNSSettingsViewResources.labelPortRangeInvalid, 1, 65535));
        private readonly ValidationProvider _sslPortValidationProvider = new ValidationProvider(new ValidationRuleRangedInteger(WpfNSSettingsViewResources.labelPortRangeInvalid, 1, 65535));

         
        #region Labels and accessors
        public string CredentialsLabel
        {
            get
            {
                return string.Format(UIStrings.Account_Creds, SimSkin.Current.AppServerName);
            }
        }

        public string WebConfigLabel
        {
            get
            {
                return string.Format(UIStrings.Select_Web_Location, SimSkin.Current.AppServerName);
            }
        }
        #endregion
        #region Required bindings
        public bool IsInstallMode
        {
            get
            {
                return _type == NSSettingsViewModelType.Install;
            }
        }

        public ObservableCollection<string> WebSitesCollection
        {
            get
            {
                return _webSites;
            }
        }

        public string SelectedWebSite
        {
            get
            {
                return _selectedWebSite;
            }
            set
            {
                // Raises no PropertyChanged itself; OnWebSiteSelected ends in
                // InvalidateWebSiteRelatedControls, which notifies SelectedWebSite. A null or
                // empty name returns early, so nothing is notified then.
                _selectedWebSite = value;
                OnWebSiteSelected(_selectedWebSite);
            }
        }

        public ObservableCollection<CertificateItem> CertificatesCollection
        {
            get
            {
                return _certificates;
            }
        }

        public CertificateItem SelectedCertificateItem
        {
            get
            {
                return _selectedCertificateItem;
            }
            set
            {
                _selectedCertificateItem = value;
                // The FQDN section shows only for the auto-generate item; a null selection hides
                // it. SetCurrentRequireSSL may overwrite this flag right after the assignment.
                _fqdnSectionVisible = _selectedCertificateItem != null && _selectedCertificateItem.Key == AutoGenerateCertificateKey;
                OnPropertyChanged("FQDNSectionVisible");
                OnPropertyChanged("SelectedCertificateDescription");
            }
        }

        public string SelectedCertificateDescription
        {
            get
            {
                // A null selection, which a binding can push, falls back to the "no certificate"
                // tooltip.
                if (_selectedCertificateItem == null)
                {
                    return WpfNSSettingsViewResources.tooltipNoCertificate;
                }
                return _selectedCertificateItem.Description;
            }
        }

        public Visibility FQDNSectionVisible
        {
            get
            {
                if (_fqdnSectionVisible)
                    return Visibility.Visible;
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Plain auto-property with no notification; the "FQDN" change is raised by
        /// InvalidateWebSiteRelatedControls after OnWebSiteSelected assigns it.
        /// </summary>
        public string FQDN { get; set; }

        public bool RequireHttps
        {
            get
            {
                return _requireHttps;
            }
            set
            {
                // The backing value changes at once, but the manager call runs on the thread pool
                // and is not awaited. SetCurrentRequireSSL writes _requireHttps directly, so
                // loading a site's state never triggers SetRequireSSL; assignments through this
                // property, such as the one in Next, do.
                _requireHttps = value;
                Task.Run(()=>_manager.SetRequireSSL(value, SelectedWebSite));
            }
        }

        private bool CertAndPortControlsEnabledInternal { get; set; }

        public bool CertAndPortControlsEnabled
        {
            get
            {
                // Editable only in install mode, and only when the internal flag set by
                // SetCurrentRequireSSL and OnWebSiteSelected allows it.
                return CertAndPortControlsEnabledInternal && IsInstallMode;
            }
        }

        /// <summary>
        /// True when the site's existing certificate failed ValidateCurrentCertificate. It is
        /// passed to BeginVerifyAndSetCertificate and gates the controls in SetCurrentRequireSSL.
        /// </summary>
        private bool IsCurrentCertificateInvalid { get; set; }

        public string CertificateHint
        {
            get
            {
                // The resource string receives a line break, a bullet glyph and a carriage return
                // plus indent as its three format arguments.
                return String.Format(UIStrings.Certificate_Requirements, Environment.NewLine, "❏", "\r     ");
            }
        }

        public string FQDNHint
        {
            get
            {
                return String.Format(UIStrings.FqdnRequirements, Environment.NewLine, "❏", "\r     ");
            }
        }

        public string SSLPort
        {
            get
            {
                return _sslPort;
            }
            set
            {
                // The input is filtered through EnsureContentIsNumeric, and every assignment
                // enables Next through SetDirty. The SSLPort change itself is not raised here;
                // callers raise it.
                _sslPort = WpfControlUtils.EnsureContentIsNumeric(value);
                SetDirty();
            }
        }

        /// <summary>
        /// Filled from the selected site's HttpPort in OnWebSiteSelected and passed as text to the
        /// manager's port and certificate calls.
        /// </summary>
        public string HTTPPort { get; set; }

        public string UHSPort
        {
            get
            {
                return _uhsPort;
            }
            set
            {
                // Filtered like SSLPort. Next parses this value with int.Parse only after
                // ValidateInput has checked it as an integer from 1 to 65535.
                _uhsPort = WpfControlUtils.EnsureContentIsNumeric(value);
                SetDirty();
            }
        }

        public Visibility UHSSectionVisible
        {
            get
            {
                // Hidden, not Collapsed, so the section keeps its layout space when absent.
                if (_uhsSectionVisible)
                    return Visibility.Visible;
                return Visibility.Hidden;
            }
        }

        public String EmailConfigState { get; set; }

        public String EmailConfigTooltip { get; set; }

        /// <summary>
        /// Exposed as object so the view can bind each provider to its own control.
        /// </summary>
        public object UserNameValidationProvider
        {
            get
            {
                return _userNameValidationProvider;
            }
        }

        public object PasswordValidationProvider
        {
            get
            {
                return _passwordValidationProvider;
            }
        }

     
        public object FQDNValidationProvider
        {
            get
            {
                return _fqdnValidationProvider;
            }
        }

        public object UHSPortValidationProvider
        {
            get
            {
                return _uhsPortValidationProvider;
            }
        }

        public object SSLPortValidationProvider
        {
            get
            {
                return _sslPortValidationProvider;
            }
        }
        #endregion

        #region Accessors
        /// <summary>
        /// When a saved password exists, this holds only the replacement from
        /// PasswordCtrlHelper.GetPasswordReplacement. GetUserPassword uses that to decide which
        /// password is real.
        /// </summary>
        public SecureString SecuredPassword
        {
            get
            {
                return _securedPassword;
            }
            set
            {
                _securedPassword = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Set to true by SetDirty after any edit or load. It is a plain auto-property, so the
        /// change reaches the view only through the notification in SetDirty.
        /// </summary>
        public bool NextEnabled { get; set; }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                SetDirty();
            }
        }
        #endregion
        #region Commands

        public SIMCommand ImportCertificateCommand
        {
            get; private set;
        }

        public SIMCommand ConfigEmailCommand
        {
            get; private set;
        }

        public SIMCommand RefreshCommand
        {
            get; private set;
        }

        public SIMCommand NextCommand
        {
            get; private set;
        }

        public SIMCommand BackCommand
        {
            get; private set;
        }

        public SIMCommand CancelCommand
        {
            get; private set;
        }
        #endregion
       
        /// <summary>
        /// Each command wraps one of the async handlers below.
        /// </summary>
        public NSSettingsViewModel()
        {
            NextCommand = new SIMCommand(Next);
            BackCommand = new SIMCommand(Back);
            CancelCommand = new SIMCommand(Cancel);
            RefreshCommand = new SIMCommand(Refresh);
            ConfigEmailCommand = new SIMCommand(ConfigureEmail);
            ImportCertificateCommand = new SIMCommand(ImportCertificate);
        }
     
        /// <summary>
        /// The order matters. Type is set first so IsInstallMode is correct. Site data must be
        /// loaded before LoadWebSites reads _manager.WebSites. PopulateNsConfigureParameters
        /// chooses _selectedWebSite before OnWebSiteSelected fills the ports and certificates for
        /// it.
        /// </summary>
        public async Task Loaded(NSSettingsViewModelType type)
        {
            Type = type;
            using (var bd = BusyDialog.Get(WpfNSSettingsViewResources.notificationReloadig, BusyDialogType.Default))
            {
                await bd.Execute(()=> _manager.LoadLocalWebSiteInfo(), null, BusyDialogType.NoCancel);
            }
            LoadWebSites();
            PopulateNsConfigureParameters(SimWizardContext.Current.InstallManager.ConfigParams);
            OnWebSiteSelected(SelectedWebSite);
            // Example: a site whose HttpsPort converts to "-1", or no selected site at all
            // (SSLPort stays null), ends up with "443".
            if (string.IsNullOrEmpty(SSLPort) || SSLPort.Equals("-1"))
            {
                SSLPort = "443";//default ssl port we will use is  443
                OnPropertyChanged("SSLPort");
            }
            // Also calls SetDirty, so Next is enabled once loading finishes.
            InitializeControls();
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// The setter is private and also notifies IsInstallMode, because that property is derived
        /// from _type.
        /// </summary>
        public NSSettingsViewModelType Type
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
                OnPropertyChanged("Type");
                OnPropertyChanged("IsInstallMode");
            }
        }
       
        public async Task Unloaded()
        {
            await TaskExtensions.Completed();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only stores the callback; Next, Back and Cancel invoke it, so Init must run before any
        /// of them.
        /// </summary>
        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Reloads the site data and then calls RefreshWebSite, which keeps the current site if the
        /// manager can still resolve it and otherwise falls back to the first one.
        /// </summary>
        public async Task Refresh()
        {
            using (var bd = BusyDialog.Get(WpfNSSettingsViewResources.notificationReloadig, BusyDialogType.Default))
            {
                await bd.Execute(() => _manager.LoadLocalWebSiteInfo(), null, BusyDialogType.NoCancel);
            }
            RefreshWebSite();
            await TaskExtensions.Completed();
        }

        public async Task ConfigureEmail()
        {
            // After the dialog call returns, the email summary is rebuilt from the shared config
            // params, and both bound email properties are notified.
            WPFUtils.ShowSkinnedDialog(new EmailSettingsView(DefaultViewModelType.Undefined, UIStrings.EmailSettingsHelp, UIStrings.EmailSettings), null, SimWizardContext.Current.WizardManager.WizardForm, null, null);
            PopulateEmailData(SimWizardContext.Current.InstallManager.ConfigParams);
            OnPropertyChanged("EmailConfigState");
            OnPropertyChanged("EmailConfigTooltip");
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// A null result from the manager leaves the list unchanged and only refreshes the
        /// certificate bindings. A certificate whose serial number matches a listed key is selected
        /// instead of being added twice. A certificate whose display name is empty is not added.
        /// </summary>
        public async Task ImportCertificate()
        {
            var certificate = _manager.ImportCertificate();
            if (certificate != null)
            {
                foreach (var item in _certificates)
                {
                    if (item.Key == certificate.SerialNumber)
                    {
                        SelectedCertificateItem = item;
                        InvalidateCertificateControls();
                        return;
                    }
                }
                string details;
                var name = NSSettingsManager.GetCertificateDisplayName(certificate);
                if (!string.IsNullOrEmpty(name))
                {
                    // Only imported items carry the certificate object itself, which is how Next
                    // picks the "verify and set" message for them.
                    var certificateItem = new CertificateItem(certificate.SerialNumber, name, details = NSSettingsManager.GetCertificateDetails(certificate), certificate);
                    // The assignment runs through the SelectedCertificateItem setter, so FQDN
                    // visibility and the description update before the item joins the list.
                    _certificates.Add(SelectedCertificateItem = certificateItem);
                }
            }
            InvalidateCertificateControls();
            await TaskExtensions.Completed();
        }

        /// <summary>
        /// Steps: validate the fields, check the credentials, and in reconfigure mode store them
        /// and leave. In install mode it then stores the preferred host, checks the certificate and
        /// ports, writes the config params, applies the certificate and navigates. Any failed step
        /// returns and keeps the wizard on this page.
        /// </summary>
        public async Task Next()
        {
            if (!ValidateInput())
                return;
            // In repair mode the database settings are recovered from the registry before the
            // credentials are checked.
            if (SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == NSSettingsConfigurationMode.kSettingsRepair)
            {
                SimWizardContext.Current.InstallManager.ConfigParams.RecoverDatabaseSettingsFromNSRegistry();
            }

            // Starts at InvalidCredentials, and the background lambda overwrites it. The lambda
            // also fills _resolvedDomainUserName, which later becomes NsUserName. The third
            // argument is true outside install mode.
            CredentialValidationResult iValidCred = CredentialValidationResult.InvalidCredentials;
            using (var bd = BusyDialog.Get(UIStrings.Verifying_User))
            {
                await bd.Execute(() =>
                {
                    iValidCred = NSSettingsManager.ValidateCredentials(UserName, GetUserPassword(), !IsInstallMode, out _resolvedDomainUserName);
                }, null, BusyDialogType.NoCancel);
            }

            // The three failure results log the problem, show an error and stay on the page. A
            // local admin account only logs a warning and continues. A value not listed in the
            // switch also continues.
            switch (iValidCred)
            {
                case CredentialValidationResult.InvalidCredentials:
                    LogActivity.ReportError(string.Format("Provided credentials (username {0}) were not valid.", UserName));
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.CredentialsNotValid, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    return;
                case CredentialValidationResult.NonAdminCredentials:
                    LogActivity.ReportError(string.Format("Provided credentials (username {0}) were valid but do not have admin rights.", UserName));
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.CredentialsNotAdmin, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    return;
                case CredentialValidationResult.NonValidForSQLAccess:
                    LogActivity.ReportError(string.Format("Provided credentials (username {0}) were valid but do not have NS database access rights.", UserName));
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(UIStrings.CredentialsNonSQL, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error));
                    return;
                case CredentialValidationResult.ValidLocalAdminCredentials:
                    LogActivity.ReportWarning(string.Format("Provided credentials (username {0}) were valid but are for a local account. User will need to enter additional credentials for the Agent rollout.", UserName));
                    break;
                case CredentialValidationResult.ValidCredentials:
                    LogActivity.ReportInfo(string.Format("Provided credentials (username {0}) were valid.", UserName));
                    break;
            }

            // Outside install mode only the credentials are saved; the site, certificate and port
            // handling below is skipped.
            if (!IsInstallMode)
            {
                SimWizardContext.Current.InstallManager.ConfigParams.NsUserName = _resolvedDomainUserName;
                SimWizardContext.Current.InstallManager.ConfigParams.NsPassword = GetUserPassword();
                await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
                return;
            }

            //Store FQDN or IP in SimRegistry
            SimRegistry.SetNsPreferredHost("PreferredNSHost", !string.IsNullOrEmpty(_manager.GetWebSite(SelectedWebSite).FQDN)
                ? _manager.GetWebSite(SelectedWebSite).FQDN
                : _manager.GetWebSite(SelectedWebSite).IpBinding);

            // The preferred host above is written before this check, so it stays stored even when
            // Next stops here.
            if (!_manager.CheckCertificateValidity(SelectedCertificateItem, SelectedWebSite))
            {
                return;
            }
            // Local copies are passed by ref because EnsureSSLPortSpecified may change both.
            // Writing them back through the properties updates the view, and the RequireHttps
            // setter pushes the value to the manager.
            var webSitePort = SSLPort;
            bool requireHttps = RequireHttps;
            
            var sslPortSpecified = _manager.EnsureSSLPortSpecified(SelectedWebSite, HTTPPort, ref webSitePort, ref requireHttps);
            SSLPort = webSitePort;
            RequireHttps = requireHttps;
            OnPropertyChanged("SSLPort");
            OnPropertyChanged("RequireHttps");
            // Stops only after the adjusted values are shown, so the user sees what the manager
            // changed.
            if (!sslPortSpecified)
                return;
            // Validate if the specified UHS port is valid
            if (_uhsSectionVisible)
            {
                // A value that fails to parse stays 0. Because SSLPort is parsed first, a bad
                // SSLPort also leaves httpPortInt at 0. Example: SSLPort "443" and HTTPPort ""
                // give 443 and 0.
                int sslPortInt = 0, httpPortInt = 0;
                try
                {
                    sslPortInt = int.Parse(SSLPort);
                    httpPortInt = int.Parse(HTTPPort);
                }
                catch (Exception) { }
                if (!NSSettingsManager.ValidateUHSPort(int.Parse(UHSPort), sslPortInt, httpPortInt))
                {
                    _uhsPortValidationProvider.Invalidate(UIStrings.InvalidValue);
                    return;
                }
            }
            // The config params are written before the certificate is applied, so they hold the
            // new values even when that step fails.
            UpdateNsConfigureParameters(SimWizardContext.Current.InstallManager.ConfigParams);
         
            string busyDialogMessage;
            // The auto-generate key means a certificate will be created. A non-null Certificate
            // exists only on imported items. Store items and the initial placeholder fall to the
            // "select existing" message.
            if (SelectedCertificateItem.Key == AutoGenerateCertificateKey)
            {
                busyDialogMessage = UIStrings.CreateAndSetCert;                
            }
            else if (SelectedCertificateItem.Certificate != null)
            {
                busyDialogMessage = UIStrings.VerifyAndSetCert;                
            }
            else
            {
                busyDialogMessage = UIStrings.SelectExistingCertificate;                    
            }
            bool bSucceeded = false;
            string error = string.Empty;
            using (var bd = BusyDialog.Get(busyDialogMessage))
            {
                await bd.Execute(() =>
                {
                    bSucceeded = _manager.BeginVerifyAndSetCertificate(SelectedCertificateItem,
                        SelectedWebSite,
                        HTTPPort,
                        SSLPort,
                        IsCurrentCertificateInvalid,
                        FQDN,
                        out error);
                }, null, BusyDialogType.NoCancel);
            }
            // An error text with success shows a warning and continues. An error text with failure
            // shows an error and stays. Navigation is blocked only by that second case.
            if (!string.IsNullOrEmpty(error))
            {
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(error, SimSkin.Current.AppName, MessageBoxButtons.OK, bSucceeded ? MessageBoxIcon.Warning : MessageBoxIcon.Error));
                if (!bSucceeded)
                    return;
            }
           
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
        }

        /// <summary>
        /// Back and Cancel only hand the matching step to the navigation callback on the thread
        /// pool.
        /// </summary>
        public async Task Back()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Back));
        }

        public async Task Cancel()
        {
            await Task.Run(() => _navigateWizard(WizardStepEventArgs.Cancel));
        }

        [NotifyPropertyChangedInvocator]       
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #region Helper

        /// <summary>
        /// If the user typed a new password, that one is used, or an empty SecureString when it is
        /// null. Otherwise SecuredPassword holds only the replacement, so the saved password is
        /// read from the config params at call time.
        /// </summary>
        private SecureString GetUserPassword()
        {
            if (PasswordCtrlHelper.IsPasswordChanged(SecuredPassword))
                return SecuredPassword ?? new SecureString();
            return SimWizardContext.Current.InstallManager.ConfigParams.NsPassword; // get it at realtime, config params may be lazy loaded                
        }

        private void InitializeControls()
        {
            // SetDirty runs first, so NextEnabled is true before the other bindings refresh.
            SetDirty();

            OnPropertyChanged("UserName");
            OnPropertyChanged("SecuredPassword");
            OnPropertyChanged("UHSPort");
            OnPropertyChanged("FQDNSectionVisible");
            OnPropertyChanged("UHSSectionVisible");
            OnPropertyChanged("EmailConfigState");
            OnPropertyChanged("EmailConfigTooltip");
            OnPropertyChanged("CertificateHint");
            OnPropertyChanged("FQDNHint");
            OnPropertyChanged("UserNameValidationProvider");
        }

        /// <summary>
        /// Notifies every property derived from the selected site, then the certificate bindings,
        /// after OnWebSiteSelected has changed their backing values.
        /// </summary>
        private void InvalidateWebSiteRelatedControls()
        {
            OnPropertyChanged("WebSitesCollection");
            OnPropertyChanged("CertificatesCollection");
            OnPropertyChanged("SelectedWebSite");
            OnPropertyChanged("HTTPPort");
            OnPropertyChanged("SSLPort");
            OnPropertyChanged("RequireHttps");
            OnPropertyChanged("IsInstallMode");
            OnPropertyChanged("CertAndPortControlsEnabled");
            OnPropertyChanged("FQDN");

            InvalidateCertificateControls();
        }

        private void InvalidateCertificateControls()
        {
            OnPropertyChanged("SelectedCertificateItem");
            OnPropertyChanged("SelectedCertificateDescription");           
        }

        /// <summary>
        /// Every visible field is validated even after an earlier one fails, so all errors show at
        /// once. In install mode a field failure returns before the web check. If ValidateWeb
        /// fails, the site data is reloaded on the calling thread and the selection is refreshed
        /// before false is returned. Outside install mode only the username and password count.
        /// </summary>
        private bool ValidateInput()
        {
            var isValid = _userNameValidationProvider.Validate(UserName);
            // verify the username/password 
            if (!_passwordValidationProvider.Validate(Utils.GetPassword(GetUserPassword())))
                isValid = false;

            if (IsInstallMode)
            {
                if (!_sslPortValidationProvider.Validate(SSLPort))
                    isValid = false;
                if (_uhsSectionVisible && !_uhsPortValidationProvider.Validate(UHSPort))
                    isValid = false;

                if (_fqdnSectionVisible && !_fqdnValidationProvider.Validate(FQDN))
                    isValid = false;
                if (!isValid)
                    return false;

                isValid = _manager.ValidateWeb("Brareza", SelectedWebSite);
                if (!isValid)
                {
                    _manager.LoadLocalWebSiteInfo();
                    RefreshWebSite();
                }
            }
            return isValid;
        }

        private void SetDirty()
        {
            NextEnabled = true;
            OnPropertyChanged("NextEnabled");
        }

        /// <summary>
        /// The list is cleared before it is refilled, so names from an earlier load never remain;
        /// the order follows _manager.WebSites.
        /// </summary>
        private void LoadWebSites()
        {
            _webSites.Clear();
            foreach (var site in _manager.WebSites)
            {
                WebSitesCollection.Add(site.FriendlyName);
            }
        }

        /// <summary>
        /// The host falls back to the site's IP binding when its FQDN is empty. The port follows
        /// RequireHttps: with HTTPS required and HttpsPort 443 it is 443, otherwise HttpPort. The
        /// custom host is the trimmed typed FQDN only while the FQDN section shows, which
        /// ValidateInput has already checked as not empty.
        /// </summary>
        private void UpdateNsConfigureParameters(NsConfigureParameters nsparams)
        {
            nsparams.NsUserName = _resolvedDomainUserName;
            nsparams.NsPassword = GetUserPassword();
            nsparams.NsWebSite = _manager.GetWebSite(SelectedWebSite).FriendlyName;
            nsparams.NsWebSiteSSL = RequireHttps;
            nsparams.NsWebSiteHost = _manager.GetWebSite(SelectedWebSite).FQDN;
            if (string.IsNullOrEmpty(nsparams.NsWebSiteHost))
            {
                nsparams.NsWebSiteHost = _manager.GetWebSite(SelectedWebSite).IpBinding;
            }
            nsparams.NsWebSitePort = RequireHttps
                    ? _manager.GetWebSite(SelectedWebSite).HttpsPort
                    : _manager.GetWebSite(SelectedWebSite).HttpPort;
            nsparams.NsWebSiteCustomHost = !_fqdnSectionVisible ? _manager.GetWebSite(SelectedWebSite).FQDN : FQDN.Trim();
            if (string.IsNullOrEmpty(nsparams.NsWebSiteCustomHost))
            {
                nsparams.NsWebSiteCustomHost = _manager.GetWebSite(SelectedWebSite).IpBinding;
            }
        }

        private void SetCurrentRequireSSL(string sitename)
        {
            // PopulateCertificateDropdown has just put the auto-generate item at index 0, so it is
            // the fallback selection.
            var cert = _manager.GetSiteCertificate(sitename);

            // In the event that we have not auto-updated the would-be current certificate, just select the "Create new" option as the default
            SelectedCertificateItem = _certificates[0];
            // When the site has a certificate and an SSL port, the listed item with the same
            // serial number is selected. Without a match the auto item stays selected. The FQDN
            // section is then hidden anyway, overriding what the selection setter computed.
            if (cert != null && !String.IsNullOrEmpty(SSLPort))
            {
                foreach (var entry in _certificates)
                {
                    if (entry.Key == cert.SerialNumber)
                    {
                        SelectedCertificateItem = entry;
                        break;
                    }
                }
                _fqdnSectionVisible = false;
            }
            else _fqdnSectionVisible = true;

            // _requireHttps is written directly, so the manager's SetRequireSSL is not called.
            // IsCurrentCertificateInvalid still holds the value from the previous
            // OnWebSiteSelected run here, because it is recomputed after this method returns.
            if (_manager.CheckRequireSSL(sitename) && !String.IsNullOrEmpty(SSLPort))
            {
                _requireHttps = true;
                CertAndPortControlsEnabledInternal = IsCurrentCertificateInvalid;
            }
            else
            {
                _requireHttps = false;
                CertAndPortControlsEnabledInternal = true;
            }
        }

        private void OnWebSiteSelected(string sitename)
        {
            if (string.IsNullOrEmpty(sitename))
            {
                return;
            }
            var site = _manager.GetWebSite(sitename);
            // These setters run SetDirty, so selecting a site enables Next. The certificate list
            // must be rebuilt before SetCurrentRequireSSL picks from it.
            HTTPPort = site.HttpPort.ToString();
            SSLPort = site.HttpsPort.ToString();
            FQDN = site.FQDN;
            PopulateCertificateDropdown(_manager.GetWebSite(sitename).FQDN);

            SetCurrentRequireSSL(sitename);
       
            //Check whether current certificate is valid
            var currentCertificate = _manager.GetSiteCertificate(sitename);
            // This branch runs when the site has a certificate and a port but it matched no listed
            // item, so the auto item is still selected. If both GetSiteCertificate calls return
            // the same certificate, SetCurrentRequireSSL has hidden the FQDN section, and the
            // site's IP binding is the host that gets checked.
            if (currentCertificate != null && !String.IsNullOrEmpty(SSLPort) && SelectedCertificateItem.Key == AutoGenerateCertificateKey)
            {
                if (!NSSettingsManager.ValidateCurrentCertificate(currentCertificate, _fqdnSectionVisible && !string.IsNullOrEmpty(FQDN) ? FQDN : site.IpBinding))
                {
                    CertAndPortControlsEnabledInternal = true; //we have to enable them for user to be able to enter the certificate
                    IsCurrentCertificateInvalid = true;
                }
                else
                {
                    CertAndPortControlsEnabledInternal = false; //it is safe to lock off cert/ports
                    IsCurrentCertificateInvalid = false;
                }
            }
            else
            {
                // If HTTPS is not required, the enabled flag stays as SetCurrentRequireSSL left
                // it, which is true in that case.
                if (RequireHttps)
                {
                    CertAndPortControlsEnabledInternal = false; // We already have HTTPS, so do not allow a generation of new certificate
                }
                IsCurrentCertificateInvalid = false;
            }
            InvalidateWebSiteRelatedControls();
        }

        private void PopulateCertificateDropdown(string fqdn)
        {
            // The auto-generate item goes in first, at index 0, which SetCurrentRequireSSL relies
            // on.
            _certificates.Clear();
            // Add in the "auto generate new" item
            _certificates.Add(new CertificateItem(AutoGenerateCertificateKey, UIStrings.AutoCreateCertificate, WpfNSSettingsViewResources.tooltipGenerateCertificate, null));
            PopulateCertificates(fqdn);
        }

        private void PopulateCertificates(string fqdn)
        {
            try
            {
                // GetValidCertificates refills _manager.Certificates for the given FQDN. Items
                // with an empty display name are skipped. Listed items carry no certificate
                // object, only the key.
                _manager.GetValidCertificates(fqdn);
                foreach (var entry in _manager.Certificates)
                {
                    var displayString = NSSettingsManager.GetCertificateDisplayName(entry.Value);
                    if (displayString != string.Empty)
                    {
                        _certificates.Add(new CertificateItem(entry.Key, displayString, NSSettingsManager.GetCertificateDetails(entry.Value), null));
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only logged; the list keeps the auto item and any entries added
                // before the exception.
                Alvovio.Installation.Logging.LogActivity.ReportException("Failed to populate existing certificates", e);
            }
        }

        private void PopulateNsConfigureParameters(NsConfigureParameters nsparams)
        {
            // Both setters call SetDirty. A saved password is replaced by a placeholder, and
            // GetUserPassword reads the real one from the config params.
            UserName = nsparams.NsUserName;
            if (nsparams.NsPassword != null && nsparams.NsPassword.Length != 0)
            {
                SecuredPassword = PasswordCtrlHelper.GetPasswordReplacement();
            }
            // A saved site name is resolved through the manager; if that throws, an error is shown
            // and _selectedWebSite keeps its value. With no saved name, the first listed site is
            // chosen. Loaded calls OnWebSiteSelected afterwards, because only the backing field is
            // set here.
            if (nsparams.NsWebSite != string.Empty)
            {
                try
                {
                    var site = _manager.GetWebSite(nsparams.NsWebSite);
                    _selectedWebSite = site.FriendlyName;
                }
                catch (Exception)
                {
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.WebsiteNotFoundInIIS, nsparams.NsWebSite),
                                                                                    SimSkin.Current.AppName,
                                                                                    MessageBoxButtons.OK,
                                                                                    MessageBoxIcon.Error));
                }
            }
            else if (_webSites.Count > 0)
            {
                _selectedWebSite = _webSites[0];
            }

            PopulateEmailData(nsparams);
            //When 8.0 is selected, we need to show up UHS port texbox
            if ((Utils.PlatformVersionCheck(new Version(8, 0, 0), false, true)) && (Utils.PlatformVersionCheck(new Version(8, 6, 2000), false, false)))
            {
                UHSPort = Convert.ToString(SimRegistry.GetUHSPort(8080));
                _uhsSectionVisible = true;
            }
            else
            {
                _uhsSectionVisible = false;
            }
        }

        private void PopulateEmailData(NsConfigureParameters nsparams)
        {
            // The tooltip lists the from and to addresses, the SMTP server and port, and the SMTP
            // user, or the "no user" label when the user name is empty.
            EmailConfigState = nsparams.ConfigEmail ? WpfNSSettingsViewResources.labelEmailConfigured : WpfNSSettingsViewResources.labelEmailNotConfigured;
            EmailConfigTooltip = nsparams.ConfigEmail ? string.Format(WpfNSSettingsViewResources.labelEmailConfiguredTooltip, nsparams.FromAddress, nsparams.ToAddress, nsparams.SmtpServer, nsparams.SmtpPort, String.IsNullOrEmpty(nsparams.SmtpUserName) ? WpfNSSettingsViewResources.labelNoUser : nsparams.SmtpUserName) : WpfNSSettingsViewResources.labelEmailNotConfiguredTooltip;
        }

        private void RefreshWebSite()
        {
            // The current name is saved before LoadWebSites clears the list. The try relies on
            // GetWebSite throwing for a name it cannot resolve, and falls back to the first site
            // then. An empty list leaves the saved name in place, and OnWebSiteSelected is still
            // called for it.
            var currentSite = _selectedWebSite;
            LoadWebSites();

            if (_webSites.Count > 0)
            {
                try
                {
                   _manager.GetWebSite(currentSite);
                    _selectedWebSite = currentSite;
                }
                catch (Exception)
                {
                    _selectedWebSite = _webSites[0];
                }
            }

            OnWebSiteSelected(_selectedWebSite);
        }
        #endregion
    }
}
