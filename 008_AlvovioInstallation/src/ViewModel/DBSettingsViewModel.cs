/*
 * Backs the database step of the installation wizard, where the user picks a SQL Server, an
 * authentication mode and a new or existing database. Loaded copies the saved configuration into
 * the view model, lets the manager initialize inside a busy dialog, then raises change
 * notifications so the view shows those values. Every editable setter calls SetDirty, which
 * recomputes NextEnabled; in Reconfigure mode Next is enabled only when the entered settings
 * differ from the preserved configuration. Next validates the input, has the manager verify the
 * connection, writes the result back into the shared configuration and only then navigates.
 * Manager error codes are turned into message boxes through a static table, and Init must supply
 * the navigation delegate before Next, Back or Cancel run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using Alvovio.Installation.WPF.Controls;
using Alvovio.Installation.WPF.Controls.ValidationProviderControl;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace Alvovio.Installation.ViewModel
{
    /// <summary>
    /// View model for the database settings page; reads and writes the shared InstallManager state
    /// through SimWizardContext.Current.
    /// </summary>
    public class DBSettingsViewModel : IViewModel<DBSettingsViewModelType>, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until Init runs; Next, Back and Cancel invoke it on a thread-pool thread.
        /// </summary>
        private Action<WizardStepEventArgs> _navigateWizard;

        /// <summary>
        /// All server and database lookups and the verification go through this manager; after a
        /// call, LastError, DBInstances and SQLInstances are read back from it.
        /// </summary>
        private readonly DBSettingsManager _dbManager = CancelProxy.Wrap(new DBSettingsManager());

        private DBSettingsViewModelType _type;
        private string _newDbName = string.Empty;
        /// <summary>
        /// Stays null until Loaded assigns it; an empty or null value is treated as a timeout of 0
        /// wherever it is parsed.
        /// </summary>
        private string _databaseTimeout;
        private bool _useExistingDatabase;
        /// <summary>
        /// True while SQLServerListRefreshed rebuilds the server list, so reassigning
        /// SelectedSQLServer does not switch to create-new mode and clear the database list.
        /// </summary>
        private bool _blockDBReset;
        private string _existingDbCredentialUsername = string.Empty;

        /// <summary>
        /// Bound by reference; contents are replaced in place by SQLServerListRefreshed, so the
        /// view keeps the same collection instance.
        /// </summary>
        private readonly ObservableCollection<string> _sqlServers = new ObservableCollection<string>();
        /// <summary>
        /// Refilled from the manager by SQLDatabaseListRefreshed and emptied by
        /// SelectCreateDatabase whenever the server changes.
        /// </summary>
        private readonly ObservableCollection<string> _sqlDatabases = new ObservableCollection<string>();
        private string _selectedSQLServer = string.Empty;
        private string _selectedExistingDatabase = string.Empty;
        /// <summary>
        /// May hold the replacement value from PasswordCtrlHelper rather than a typed password;
        /// GetSQLPassword decides which password is really used.
        /// </summary>
        private SecureString _securedPassword;

        /// <summary>
        /// These three flags are independent fields; the code links them only in
        /// PopulateNsConfigureParameters, SelectCreateDatabase and InitializeControls.
        /// </summary>
        private bool _createNewDatabase;
        private bool _useWindowsAuthentication;
        private bool _useSQLLogin;

        /// <summary>
        /// Server, user and database name must be non-empty, and the timeout must pass the integer
        /// rule; ValidateInput calls all four.
        /// </summary>
        private readonly ValidationProvider _serverNameValidationProvider = new ValidationProvider(new ValidationRuleEmpty());
        private readonly ValidationProvider _userNameValidationProvider = new ValidationProvider(new ValidationRuleEmpty());
        private readonly ValidationProvider _dbNameValidationProvider = new ValidationProvider(new ValidationRuleEmpty());
        private readonly ValidationProvider _dbTimeoutValidationProvider = new ValidationProvider(new ValidationRuleInteger());

        /// <summary>
        /// Wires each bound command to one of the async methods below; the navigation delegate is
        /// still missing until Init is called.
        /// </summary>
        public DBSettingsViewModel()
        {
            RefreshDatabasesCommand = new SIMCommand(RefreshSQLDatabaseList);
            RefreshSQLCommand = new SIMCommand(RefreshSQLServerList);
            NextCommand = new SIMCommand(Next);
            BackCommand = new SIMCommand(Back);
            CancelCommand = new SIMCommand(Cancel);
            OnUseExisitingDBChangeCommand = new SIMCommand(OnUseExisitingDBChange);
        }

        #region Properties
        /// <summary>
        /// Exposed as object so the view can bind to it without depending on the provider type.
        /// </summary>
        public object ServerNameValidationProvider
        {
            get { return _serverNameValidationProvider; }
        }

        public object UserNameValidationProvider
        {
            get { return _userNameValidationProvider; }
        }

        public object DBNameValidationProvider
        {
            get { return _dbNameValidationProvider; }
        }

        public object DBTimeoutValidationProvider
        {
            get { return _dbTimeoutValidationProvider; }
        }

        public ObservableCollection<string> SQLServers
        {
            get { return _sqlServers; }
        }

        public ObservableCollection<string> SQLDatabases
        {
            get { return _sqlDatabases; }
        }

        /// <summary>
        /// Changing the server makes any loaded database list stale, so unless _blockDBReset is set
        /// the setter switches to create-new mode and clears that list. It does not raise its own
        /// change notification; callers that assign it raise SelectedSQLServer themselves.
        /// </summary>
        public string SelectedSQLServer
        {
            get { return _selectedSQLServer; }
            set
            {
                _selectedSQLServer = value;
                if (!_blockDBReset)
                {
                    SelectCreateDatabase();
                }
                SetDirty();
                // ReconfigureSolutionsEnabled depends on the selected server, so the view must
                // re-query it.
                OnPropertyChanged("ReconfigureSolutionsEnabled");
            }
        }
        
        public string NewDatabaseName
        {
            get { return _newDbName; }
            set
            {
                _newDbName = value;
                SetDirty();
            }
        }

        public SecureString SecuredPassword
        {
            get { return _securedPassword; }
            set 
            { 
                _securedPassword = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Copied into ForceSolutionsReconfiguration when Next succeeds.
        /// </summary>
        public bool ReconfigureSolutions { get; set; }

        /// <summary>
        /// Written only by SetDirty, which also raises its change notification.
        /// </summary>
        public bool NextEnabled { get; set; }
        /// <summary>
        /// Visible only when an existing database is used and both the server and the database
        /// match the preserved configuration; Hidden keeps the control's layout space in WPF.
        /// </summary>
        public Visibility ReconfigureSolutionsEnabled
        {
            get
            {
                if (UseExistingDatabase && !NsConfigureParameters.SQLServerDiffers(SelectedSQLServer, SimWizardContext.Current.InstallManager.PreserverdConfigParams) && !NsConfigureParameters.DatabaseDiffers(ExistingDatabase, SimWizardContext.Current.InstallManager.PreserverdConfigParams))
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Also raises ReconfigureSolutionsEnabled, because that visibility compares this database
        /// name with the preserved one.
        /// </summary>
        public string ExistingDatabase
        {
            get { return _selectedExistingDatabase; }
            set
            {
                _selectedExistingDatabase = value;
                SetDirty();
                OnPropertyChanged("ReconfigureSolutionsEnabled");
            }
        }

        public string UserName
        {
            get { return _existingDbCredentialUsername; }
            set
            {
                _existingDbCredentialUsername = value;
                SetDirty();
            }
        }
        
        /// <summary>
        /// Input is passed through EnsureContentIsNumeric before it is stored; Next, SetDirty and
        /// UpdateNsConfigureParameters later int.Parse it, treating empty as 0.
        /// </summary>
        public string DatabaseTimeout
        {
            get { return _databaseTimeout; }
            set
            {
                _databaseTimeout = WpfControlUtils.EnsureContentIsNumeric(value);
                SetDirty();
            }
        }
        
        /// <summary>
        /// Set in Loaded before PopulateNsConfigureParameters, because it decides whether a
        /// replacement password is placed in the password box.
        /// </summary>
        public bool NonRecoveryMode { get; set; }

        public bool CreateNewDatabase
        {
            get { return _createNewDatabase; }
            set
            {
                _createNewDatabase = value;
                SetDirty();
            }
        }

        /// <summary>
        /// OnUseExisitingDBChange reads the backing field after the view toggles this flag, and
        /// loads databases when the list is empty.
        /// </summary>
        public bool UseExistingDatabase
        {
            get { return _useExistingDatabase; }
            set
            {
                _useExistingDatabase = value;
                SetDirty();
                OnPropertyChanged("ReconfigureSolutionsEnabled");
            }
        }

        public bool UseWindowsAuthentication
        {
            get { return _useWindowsAuthentication; }
            set
            {
                _useWindowsAuthentication = value;
                SetDirty();
            }
        }

        public bool UseSQLLogin
        {
            get { return _useSQLLogin; }
            set
            {
                _useSQLLogin = value;
                SetDirty();
            }
        }

        public SIMCommand OnUseExisitingDBChangeCommand { get; private set; }
        public SIMCommand RefreshDatabasesCommand { get; private set; }
        public SIMCommand RefreshSQLCommand { get; private set; }
        public SIMCommand NextCommand { get; private set; }
        public SIMCommand BackCommand { get; private set; }
        public SIMCommand CancelCommand { get; private set; }
        /// <summary>
        /// Private setter; Loaded assigns it first because SetDirty checks it on every later
        /// property change.
        /// </summary>
        public DBSettingsViewModelType Type
        {
            get { return _type; }
            private set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        #endregion

        /// <summary>
        /// Order matters: Type and NonRecoveryMode must be set before
        /// PopulateNsConfigureParameters, whose setters call SetDirty and whose password branch
        /// reads NonRecoveryMode. The manager is then initialized with the populated values, and
        /// InitializeControls runs last so it can read what Initialize loaded.
        /// </summary>
        public async Task Loaded(DBSettingsViewModelType type)
        {
            Type = type;

            // True for every mode except repair.
            NonRecoveryMode = !SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode.Equals(NSSettingsConfigurationMode.kSettingsRepair);

            PopulateNsConfigureParameters(SimWizardContext.Current.InstallManager.ConfigParams);

            using (BusyDialog bd = BusyDialog.Get(UIStrings.Initializing, BusyDialogType.Default))
            {
                // Runs Initialize inside the busy dialog and awaits it before the controls are
                // initialized.
                await
                    bd.Execute(
                        () =>
                            _dbManager.Initialize(Type, SelectedSQLServer, UseExistingDatabase, UseWindowsAuthentication, UserName,
                                GetSQLPassword()));
            }

            InitializeControls();
        }

        /// <summary>
        /// Nothing to release; returns an already completed task.
        /// </summary>
        public async Task Unloaded()
        {
            await Helpers.TaskExtensions.Completed();
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Loads database names only when existing-database mode is on and the list is empty, which
        /// is the state SelectCreateDatabase leaves after a server change.
        /// </summary>
        public async Task OnUseExisitingDBChange()
        {
            if (_useExistingDatabase && _sqlDatabases.Count == 0)
            {
                // Overwritten inside the busy dialog lambda; stays kNoErrors only if the call
                // never assigns it.
                var error = DBSettingsManager.DBSettingsManagerErrors.kNoErrors;

                using (var bd = BusyDialog.Get(UIStrings.Getting_Databases, BusyDialogType.Default))
                {
                    await
                        bd.Execute(() =>
                            error = _dbManager.LoadExisitingDatabaseNames(SelectedSQLServer, UseWindowsAuthentication, UserName, GetSQLPassword()));
                }

                string dbToSelect = null;
                // The preserved database is preselected only when the current server equals the
                // preserved server, ignoring case, and that configuration used an existing
                // database; for example "sql01" matches "SQL01".
                if ((string.Compare(SelectedSQLServer, SimWizardContext.Current.InstallManager.PreserverdConfigParams.SqlServerName, StringComparison.OrdinalIgnoreCase) == 0) && SimWizardContext.Current.InstallManager.PreserverdConfigParams.UseExisting)
                {
                    dbToSelect = SimWizardContext.Current.InstallManager.PreserverdConfigParams.DatabaseName;
                }

                // Shows any load error, refills the list and applies dbToSelect if it is present.
                SQLDatabaseListRefreshed(error, dbToSelect);
            }
        }

        /// <summary>
        /// Must run before Next, Back or Cancel, which call the stored delegate.
        /// </summary>
        public async Task Init(Action<WizardStepEventArgs> navigateWizard)
        {
            _navigateWizard = navigateWizard;

            await Helpers.TaskExtensions.Completed();
        }

        /// <summary>
        /// Returns without a message when ValidateInput fails. Otherwise it verifies the settings
        /// in a cancellable busy dialog, adopts any server name the manager proposes, and navigates
        /// forward only when verification returned kNoErrors.
        /// </summary>
        public async Task Next()
        {
            if (!ValidateInput())
            {
                return;
            }
            // Starts as kFailed, so a cancelled verification leaves the page where it is.
            var error = DBSettingsManager.DBSettingsManagerErrors.kFailed;
            DBSettingsManager.SettingsToValidate settings = new DBSettingsManager.SettingsToValidate();

            using (var bd = BusyDialog.Get(UIStrings.Verifying_DB_Connection, BusyDialogType.Default))
            {
                await bd.Execute(() =>
                {
                    try
                    {
                        // Gives the manager ShowErrorMessage as its error processor for this
                        // verification.
                        settings._errorProcessor = ShowErrorMessage;

                        settings._nsParams.SqlServerName = SelectedSQLServer;
                        settings._nsParams.UseWindowsAuthentication = UseWindowsAuthentication;
                        settings._nsParams.SqlUserName = UserName;
                        settings._nsParams.SqlPassword = GetSQLPassword();
                        // Existing versus new is derived here from CreateNewDatabase, and the
                        // database name is chosen by the same flag.
                        settings._nsParams.UseExisting = !CreateNewDatabase;
                        settings._nsParams.DatabaseName = CreateNewDatabase ? NewDatabaseName : ExistingDatabase;
                        // Empty text becomes 0; for example "30" becomes 30.
                        settings._nsParams.DatabaseTimeout = string.IsNullOrEmpty(DatabaseTimeout) ? 0 : int.Parse(DatabaseTimeout);
                        Version existingdbVersion;
                        bool emptyDBSelected;
                        List<LicenseDbInfo> lics;

                        // The out values are only used when the call reports kNoErrors.
                        error = _dbManager.VerifySettings(settings, out existingdbVersion, out emptyDBSelected, out lics);
                        if (error == DBSettingsManager.DBSettingsManagerErrors.kNoErrors)
                        {
                            // The shared ConfigParams are updated only after a successful
                            // verification, so failed attempts leave the saved configuration
                            // unchanged.
                            UpdateNsConfigureParameters(SimWizardContext.Current.InstallManager.ConfigParams, existingdbVersion, emptyDBSelected, lics);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is logged; error keeps its kFailed value.
                        LogActivity.ReportVerbose("Verification was cancelled by user.");
                    }
                }, null, BusyDialogType.WithCancelButton);
            }

            // If the manager filled _sqlNewName with a name that differs from the current server,
            // ignoring case, the view switches to it. Assigning through the setter also runs
            // SelectCreateDatabase, because _blockDBReset is false here.
            if (!string.IsNullOrEmpty(settings._sqlNewName) && (string.Compare(SelectedSQLServer, settings._sqlNewName, StringComparison.OrdinalIgnoreCase) != 0))
            {
                SelectedSQLServer = settings._sqlNewName;
                OnPropertyChanged("SelectedSQLServer");
            }

            if (error == DBSettingsManager.DBSettingsManagerErrors.kNoErrors)
            {
                // Navigation runs on a thread-pool thread through the delegate supplied to Init.
                await Task.Run(() => _navigateWizard(WizardStepEventArgs.Next));
            }
        }

        /// <summary>
        /// Uses the delegate from Init; it is null if Init has not run.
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
        /// Shows any error from inside the busy dialog, then rebuilds the server list only on
        /// success.
        /// </summary>
        public async Task RefreshSQLServerList()
        {
            var error = DBSettingsManager.DBSettingsManagerErrors.kFailed;
            string proposedDefaultSelection = string.Empty;
            using (var bd = BusyDialog.Get(UIStrings.Acquiring_SQL_Server_List, BusyDialogType.Default))
            {
                await bd.Execute(() =>
                {
                    try
                    {
                        // proposedDefaultSelection is used only when the user has not already
                        // selected a server.
                        error = _dbManager.LoadSQLServerList(out proposedDefaultSelection);
                        ShowErrorMessage(error, _dbManager.LastError);
                    }
                    catch (OperationCanceledException)
                    {
                        LogActivity.ReportVerbose("LoadSQLServerList was cancelled by user.");
                    }
                }, null, BusyDialogType.WithCancelButton);
            }

            // A cancelled load leaves error as kFailed, so the existing server list is kept.
            if (error == DBSettingsManager.DBSettingsManagerErrors.kNoErrors)
            {
                SQLServerListRefreshed(proposedDefaultSelection);
            }
        }

        /// <summary>
        /// Reloads database names for the current server and credentials, then refreshes the list
        /// and the preferred selection.
        /// </summary>
        public async Task RefreshSQLDatabaseList()
        {
            var error = DBSettingsManager.DBSettingsManagerErrors.kNoErrors;
            using (var bd = BusyDialog.Get(UIStrings.Getting_Databases, BusyDialogType.Default))
            {
                await bd.Execute(() =>
                {
                    try
                    {
                        error = _dbManager.LoadExisitingDatabaseNames(SelectedSQLServer, UseWindowsAuthentication, UserName, GetSQLPassword());
                    }
                    catch (OperationCanceledException)
                    {
                        LogActivity.ReportVerbose("LoadSQLServerList was cancelled by user.");
                        // A cancelled load is reset to kNoErrors so no message box appears; the
                        // list is still rebuilt from whatever DBInstances holds.
                        error = DBSettingsManager.DBSettingsManagerErrors.kNoErrors;
                    }
                }, null, BusyDialogType.WithCancelButton);
            }
            // Same preselection rule as in OnUseExisitingDBChange: same server ignoring case, and
            // the preserved configuration used an existing database.
            string dbToSelect = null;
            if ((string.Compare(SelectedSQLServer, SimWizardContext.Current.InstallManager.PreserverdConfigParams.SqlServerName, StringComparison.OrdinalIgnoreCase) == 0) && SimWizardContext.Current.InstallManager.PreserverdConfigParams.UseExisting)
            {
                dbToSelect = SimWizardContext.Current.InstallManager.PreserverdConfigParams.DatabaseName;
            }

            SQLDatabaseListRefreshed(error, dbToSelect);
        }

        /// <summary>
        /// The property name defaults to the caller's name through CallerMemberName; most calls in
        /// this class pass it explicitly.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Writes the verified page values into the shared configuration; called from Next only
        /// after VerifySettings reports kNoErrors.
        /// </summary>
        private void UpdateNsConfigureParameters(NsConfigureParameters nsparams, Version existingDBNSVersion, bool emptyDBSelected, List<LicenseDbInfo> lics)
        {
            // The server name is normalized by the manager before it is stored.
            nsparams.SqlServerName = DBSettingsManager.EnsureProperSqlServerNameFormat(SelectedSQLServer);
            nsparams.UseExisting = UseExistingDatabase;
            nsparams.DatabaseName = CreateNewDatabase ? NewDatabaseName : ExistingDatabase;
            nsparams.DatabaseTimeout = string.IsNullOrEmpty(DatabaseTimeout) ? 0 : int.Parse(DatabaseTimeout);
            nsparams.UseWindowsAuthentication = UseWindowsAuthentication;
            nsparams.ForceSolutionsReconfiguration = ReconfigureSolutions;
            nsparams.ExistingLicenses = lics;
            // The version and the empty flag only apply to an existing database, so for a new
            // database they are reset to null and false.
            nsparams.ExistingDBVersion = nsparams.UseExisting ? existingDBNSVersion : null;
            nsparams.ExistingDBIsEmpty = nsparams.UseExisting ? emptyDBSelected : false;

            // With SQL login the credentials are kept; with Windows authentication the user name
            // is cleared and an empty SecureString replaces the password.
            if (nsparams.UseWindowsAuthentication == false)
            {
                nsparams.SqlUserName = UserName;
                nsparams.SqlPassword = GetSQLPassword();
            }
            else
            {
                nsparams.SqlUserName = string.Empty;
                nsparams.SqlPassword = new SecureString();
            }
        }

        /// <summary>
        /// Copies the saved configuration into the page. Some values go straight into fields,
        /// skipping setter side effects, while others go through setters that call SetDirty.
        /// </summary>
        private void PopulateNsConfigureParameters(NsConfigureParameters nsparams)
        {
            // An empty saved name keeps the current selection; writing the field instead of the
            // property avoids the setter's switch to create-new mode.
            if (nsparams.SqlServerName != string.Empty) _selectedSQLServer = nsparams.SqlServerName;
            // Written to the field, so no notification fires here; InitializeControls raises
            // UseExistingDatabase afterwards.
            _useExistingDatabase = nsparams.UseExisting;
            // Formatted with the invariant culture, so 30 becomes "30" for later int.Parse.
            DatabaseTimeout = nsparams.DatabaseTimeout.ToString(System.Globalization.CultureInfo.InvariantCulture);
            UseWindowsAuthentication = nsparams.UseWindowsAuthentication;
            UseSQLLogin = !nsparams.UseWindowsAuthentication;
            UserName = nsparams.SqlUserName;

            // With SQL login, a replacement password is shown outside repair mode, or in repair
            // mode when a non-empty password is stored; otherwise SecuredPassword is left as it
            // was.
            if (!UseWindowsAuthentication)
            {
                if (NonRecoveryMode || ((nsparams.SqlPassword != null) && (nsparams.SqlPassword.Length != 0)))
                {
                    SecuredPassword = PasswordCtrlHelper.GetPasswordReplacement();
                }
            }

            // The one saved name goes either to the existing-database field or to the new-database
            // field, depending on the saved mode.
            if (_useExistingDatabase)
            {
                ExistingDatabase = nsparams.DatabaseName;
            }
            else
            {
                NewDatabaseName = nsparams.DatabaseName;
            }
        }

        /// <summary>
        /// Runs after the manager is initialized: it fills the database list from DBInstances,
        /// recomputes NextEnabled, and raises notifications for values that
        /// PopulateNsConfigureParameters wrote without them.
        /// </summary>
        private void InitializeControls()
        {
            // kNoErrors means no message box; the saved existing database is preselected only if
            // the list contains it.
            SQLDatabaseListRefreshed(DBSettingsManager.DBSettingsManagerErrors.kNoErrors, UseExistingDatabase ? ExistingDatabase : null);
            SetDirty();
            
            // With no existing database chosen, create-new mode is forced so one of the two
            // options is always selected.
            if (!UseExistingDatabase)
            {
                CreateNewDatabase = true;
                OnPropertyChanged("NewDatabaseName");
                OnPropertyChanged("CreateNewDatabase");
            }

            // These notifications cover fields assigned directly or by setters that do not raise
            // their own change events.
            OnPropertyChanged("UserName");
            OnPropertyChanged("SelectedSQLServer");
            OnPropertyChanged("DatabaseTimeout");
            OnPropertyChanged("UseExistingDatabase");
            OnPropertyChanged("CreateNewDatabase");
            OnPropertyChanged("UseWindowsAuthentication");
            OnPropertyChanged("UseSQLLogin");
            OnPropertyChanged("SecuredPassword");
            OnPropertyChanged("NonRecoveryMode");
        }

        /// <summary>
        /// Called from the SelectedSQLServer setter: the previous server's databases no longer
        /// apply, so the list is emptied and OnUseExisitingDBChange reloads it when the user
        /// switches back.
        /// </summary>
        private void SelectCreateDatabase()
        {
            UseExistingDatabase = false;
            CreateNewDatabase = true;
            _sqlDatabases.Clear();
            OnPropertyChanged("CreateNewDatabase");
            OnPropertyChanged("NewDatabaseName");
        }

        /// <summary>
        /// Shows the error, copies DBInstances into the bound list and chooses a selection. A
        /// non-empty default is used only if the list contains it; with no default the first entry
        /// is used. For example, a default "Sales" absent from the list selects nothing, and
        /// ExistingDatabase keeps its old value.
        /// </summary>
        private void SQLDatabaseListRefreshed(DBSettingsManager.DBSettingsManagerErrors errorDetected, string defaultSelection)
        {
            _sqlDatabases.Clear();
            
            // ShowErrorMessage returns immediately for kNoErrors, so the normal path shows
            // nothing.
            ShowErrorMessage(errorDetected, _dbManager.LastError);

            foreach (string name in _dbManager.DBInstances)
            {
                _sqlDatabases.Add(name);
            }

            // Yields null when the default is missing from the list and an empty string when the
            // list is empty; both leave ExistingDatabase unchanged.
            string newSelection = !string.IsNullOrEmpty(defaultSelection)
                ? _sqlDatabases.Contains(defaultSelection) ? defaultSelection : null
                : _sqlDatabases.Count > 0 ? _sqlDatabases[0] : string.Empty;

            if (!string.IsNullOrEmpty(newSelection))
            {
                ExistingDatabase = newSelection;
                OnPropertyChanged("ExistingDatabase");
            }

            // The list content changed in place, so the binding is told to re-read it.
            OnPropertyChanged("SQLDatabases");
        }

        /// <summary>
        /// Rebuilds the server list from the manager; a selection the user already made is kept,
        /// and newSQLName is used only when nothing was selected.
        /// </summary>
        private void SQLServerListRefreshed(string newSQLName)
        {
            string currentSelection = SelectedSQLServer;

            _blockDBReset = true;   //blocking reseting SQL database list on change of SelectedSQLServer property
            _sqlServers.Clear();
            foreach (string name in _dbManager.SQLInstances)
            {
                _sqlServers.Add(name);
            }
            // Unblocked before the assignment, so adopting the proposed server switches to
            // create-new mode and clears the database list.
            if (string.IsNullOrEmpty(currentSelection) && !string.IsNullOrEmpty(newSQLName))
            {
                _blockDBReset = false;   //unblocking reseting SQL database list on change of SelectedSQLServer property
                SelectedSQLServer = newSQLName;
                OnPropertyChanged("SelectedSQLServer");
            }
            else
            {
                // Reassigns the unchanged selection while still blocked, so the view re-reads it
                // after the list was rebuilt and the database list is kept.
                SelectedSQLServer = currentSelection;
                OnPropertyChanged("SelectedSQLServer");
                _blockDBReset = false;   //unblocking reseting SQL database list on change of SelectedSQLServer property
            }
        }

        /// <summary>
        /// A password the user changed, or null read as an empty SecureString, is used; otherwise
        /// the password stored in ConfigParams is used.
        /// </summary>
        private SecureString GetSQLPassword()
        {
            return PasswordCtrlHelper.IsPasswordChanged(SecuredPassword) ? SecuredPassword ?? new SecureString() : SimWizardContext.Current.InstallManager.ConfigParams.SqlPassword;
        }

        /// <summary>
        /// Every check runs even after one fails, so each provider's Validate is called. The user
        /// name is checked only with SQL login, and the new database name only in create-new mode.
        /// </summary>
        private bool ValidateInput()
        {
            bool isValid = _serverNameValidationProvider.Validate(SelectedSQLServer); 

            if (UseSQLLogin && !_userNameValidationProvider.Validate(UserName))
            {
                isValid = false;
            }

            if (!UseExistingDatabase && !_dbNameValidationProvider.Validate(NewDatabaseName))
            {
                isValid = false;
            }

            if (!_dbTimeoutValidationProvider.Validate(DatabaseTimeout))
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Outside Reconfigure mode Next is always enabled. In Reconfigure mode it is enabled only
        /// when the current values differ from the preserved configuration, and any exception, such
        /// as a timeout that int.Parse rejects, leaves it disabled and is logged.
        /// </summary>
        private void SetDirty()
        {
            NextEnabled = false;
            if (Type != DBSettingsViewModelType.Reconfigure)
            {
                NextEnabled = true;
            }
            else
            {
                try
                {
                    // Mirrors the values Next sends for verification, so the comparison matches
                    // what would be saved.
                    NsConfigureParameters currentparams = new NsConfigureParameters
                    {
                        SqlServerName = SelectedSQLServer,
                        UseWindowsAuthentication = UseWindowsAuthentication,
                        SqlUserName = UserName,
                        SqlPassword = GetSQLPassword(),
                        UseExisting = !CreateNewDatabase,
                        DatabaseName = CreateNewDatabase ? NewDatabaseName : ExistingDatabase,
                        DatabaseTimeout = string.IsNullOrEmpty(DatabaseTimeout) ? 0 : int.Parse(DatabaseTimeout)
                    };

                    NextEnabled = currentparams.DatabaseSettingsChanged(SimWizardContext.Current.InstallManager.PreserverdConfigParams);
                }
                catch (Exception e)
                {
                    LogActivity.ReportVerbose("SetDirty failed:" + e);
                }
            }

            OnPropertyChanged("NextEnabled");
        }

        /// <summary>
        /// Describes one message box: the text, the buttons, the icon and the result that counts as
        /// failure.
        /// </summary>
        private class MessageDefinition
        {
            /// <summary>
            /// When _message equals this marker, ShowErrorMessage shows the manager's LastError
            /// text instead.
            /// </summary>
            public const string _useLastError = "_last_error_";
            public string _message;
            public MessageBoxButtons _buttons;
            public MessageBoxIcon _icon;
            /// <summary>
            /// Defaults to OK, so a box with only an OK button always reports failure; OKCancel
            /// entries set Cancel, so OK lets the operation continue.
            /// </summary>
            public DialogResult _dialogResultToFailWith = DialogResult.OK;

        }
        /// <summary>
        /// Defines what message to be displayed and what return value to be analysed 
        /// </summary>
        private static readonly Dictionary<DBSettingsManager.DBSettingsManagerErrors, MessageDefinition> _errorMessageDefinitions = new Dictionary<DBSettingsManager.DBSettingsManagerErrors, MessageDefinition>
            {
                {
                    DBSettingsManager.DBSettingsManagerErrors.kUnsupportedSQLForPlatformBelow75,
                    new MessageDefinition
                    {
                        _message = string.Format(UIStrings.SQLUnsupported_for_Below_Platform_7_5, SimSkin.Current.AppServerName),
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kDatabaseNameIsNullorEmpty,
                    new MessageDefinition
                    {
                        _message = UIStrings.DatabaseNameIsNullorEmpty,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kDatabaseServerIsNullorEmpty,
                    new MessageDefinition
                    {
                        _message = UIStrings.DatabaseServerIsNullorEmpty,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kInvalidInstanceName,
                    new MessageDefinition
                    {
                        _message = UIStrings.InvalidInstanceName,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kInvalidPassword,
                    new MessageDefinition
                    {
                        _message = UIStrings.InvalidPassword,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kInvalidPortNumber,
                    new MessageDefinition
                    {
                        _message = UIStrings.InvalidPortNumber,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kInvalidServerName,
                    new MessageDefinition
                    {
                        _message = UIStrings.InvalidServerName,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kInvalidUserName,
                    new MessageDefinition
                    {
                        _message = UIStrings.InvalidUserName,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kCollationMismatchError,
                    new MessageDefinition
                    {
                        _message = UIStrings.CollationMismatchError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kSQLEditionInvalidError,
                    new MessageDefinition
                    {
                        _message = UIStrings.SQLEditionInvalidError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kUnSupportedSQLCompatibilityLevel,
                    new MessageDefinition
                    {
                        _message = UIStrings.UnSupportedSQLCompatibilityLevel,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kUnSupportedSQLCompatibilityLevel85,
                    new MessageDefinition
                    {
                        _message = UIStrings.UnSupportedSQLCompatibilityLevel85,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kInvalidUserNameFormat,
                    new MessageDefinition
                    {
                        _message = MessageDefinition._useLastError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kDatabaseAlreadyExists,
                    new MessageDefinition
                    {
                        _message = MessageDefinition._useLastError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kDatabase_Existing_Non_Brareza,
                    new MessageDefinition
                    {
                        _message = MessageDefinition._useLastError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kUpdateDatabase_Existing_Non_Supported,
                    new MessageDefinition
                    {
                        _message = MessageDefinition._useLastError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kFIPSDBValidationFailed,
                    new MessageDefinition
                    {
                        _message = MessageDefinition._useLastError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kDatabseEmpty,
                    new MessageDefinition
                    {
                        _message = UIStrings.DatabseEmpty,
                        _buttons = MessageBoxButtons.OKCancel,
                        _icon = MessageBoxIcon.Information,
                        _dialogResultToFailWith = DialogResult.Cancel
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kNoDatabasesFound,
                    new MessageDefinition
                    {
                        _message = MessageDefinition._useLastError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Warning
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kSQLConnectionFailed,
                    new MessageDefinition
                    {
                        _message = MessageDefinition._useLastError,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kUnsupportedSQLVersion,
                    new MessageDefinition
                    {
                        _message = UIStrings.SQLUnsupported_NS_Error,
                        _buttons = MessageBoxButtons.OK,
                        _icon = MessageBoxIcon.Error
                    }
                },
                {
                    DBSettingsManager.DBSettingsManagerErrors.kSQLExpressDetected,
                    new MessageDefinition
                    {
                        _message = string.Format(UIStrings.SQLExpress_NS_Warning, Environment.NewLine, SimSkin.Current.AppServerName),
                        _buttons = MessageBoxButtons.OKCancel,
                        _icon = MessageBoxIcon.Warning,
                        _dialogResultToFailWith = DialogResult.Cancel
                    }
                }
            };

        /// <summary>
        /// Returns true for kNoErrors without showing anything, and false for codes missing from
        /// the table. Otherwise it shows the defined box and returns true unless the chosen result
        /// equals the failure result: for kSQLExpressDetected OK gives true and Cancel gives false,
        /// while kInvalidPassword always gives false.
        /// </summary>
        public static bool ShowErrorMessage(DBSettingsManager.DBSettingsManagerErrors error, string lastError)
        {
            if (error == DBSettingsManager.DBSettingsManagerErrors.kNoErrors)
            {
                return true;
            }
            MessageDefinition message;
            if (!_errorMessageDefinitions.TryGetValue(error, out message))
            {
                return false;
            }

            // The marker check picks the manager's LastError text over a fixed message before the
            // box is shown.
            return !Equals(SIMServices.ShowMessageBox(message._message.Equals(MessageDefinition._useLastError) ? lastError : message._message, message._buttons, message._icon), message._dialogResultToFailWith);
        }
    }
}
