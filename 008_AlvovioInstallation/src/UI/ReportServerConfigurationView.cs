/*
 * Runs the wizard page where the user enters a report server URL, picks an existing report folder
 * on that server or names a new one, chooses Windows or stored-credential authentication, and
 * chooses whether to localize report parameters. InitializeView fills the controls from the
 * persisted ITA configuration parameters. Next validates every field, then runs a server check on
 * a worker thread behind a modal progress dialog, and only then writes the values back and
 * navigates. The worker and the UI thread share _errorMessage and _isConnectionSuccessful: the
 * worker records a message and raises ReportServerVerificationCompleteEvent, and the handler, run
 * on the UI thread, treats an empty message as success. Choosing an existing folder starts a
 * second thread that loads the server's folder list into the combo box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;

using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.ITAConfiguration;
using Alvovio.Installation.Logging;
using Alvovio.Installation.UI.Controls;

using Xceed.Editors;
using Xceed.Validation;

namespace Alvovio.Installation.UI
{
    public partial class ReportServerConfigurationView : BaseView, IView
    {
        /// <summary>
        /// Filled in InitializeView and written into the new-folder box when the server lists no
        /// folders.
        /// </summary>
        private string _defaultReportFolderName = string.Empty;
        /// <summary>
        /// Set on the first InitializeView so that later calls do not reload persisted parameters
        /// over the user's edits, unless the configuration manager requests a reset.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Carries the outcome from the verification worker to the completion handler. An empty
        /// value means the check passed, and the handler clears it after each run.
        /// </summary>
        private string _errorMessage = string.Empty;
        /// <summary>
        /// Length limits checked after the validation criteria pass. A URL of 82 characters, a
        /// folder name of 61, a user name of 21 or a password of 128 is rejected with its own
        /// message.
        /// </summary>
        private int _maxReportServerURLLength = 81;
        private int _maxReportFolderNameLength = 60;
        private int _maxUserNameLength = 20;
        private int _maxPasswordLength = 127;
        /// <summary>
        /// Worker for the connection check. The progress dialog's Cancel handler aborts it.
        /// </summary>
        private Thread _validateRSConfigurations;
        /// <summary>
        /// The worker writes this from VerifyConnection, and the completion handler then overwrites
        /// it from _errorMessage, so the handler's value is the one ValidateFormComplete reads.
        /// </summary>
        private bool _isConnectionSuccessful;
        /// <summary>
        /// Created anew for each check. The completion handler closes it once the worker is done.
        /// </summary>
        private WorkingDialog _dlgVerifyRSServerConnection;
        /// <summary>
        /// True only while ValidateFormComplete runs a check. The worker then also checks folder
        /// existence and SQL version, which the Verify button's check leaves out.
        /// </summary>
        private bool _isNextButtonClicked;

        //Thread to populate report server folder names
        private Thread _populateFolderNames;
        /// <summary>
        /// Set while the folder-listing thread runs, so that UseExisting and ToggleFolderCreateNew
        /// do not start a second listing.
        /// </summary>
        private bool _isPopulatingFolderNames;
        //Events
        public event EventHandler<CompleteEventArgs> ReportServerVerificationCompleteEvent;


        #region IView Methods

        /// <summary>
        /// Called by the wizard to prepare the page for display.
        /// </summary>
        public override void InitializeView()
        {
            base.InitializeView();

            // Persisted values are loaded on the first call, or again when the configuration
            // manager's reset flag is set. The flag is cleared here so that the next call keeps
            // what is on screen.
            if (!_initialized || SimWizardContext.Current.InstallManager.ITAConfigurationManager.ResetITAReportServerConfigurations)
            {
                _initialized = true;
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.ResetITAReportServerConfigurations = false;
                PopulateITAConfiguationParameters(SimWizardContext.Current.InstallManager.ITAConfigParams);
            }

            // Falls back to the localized default database name when no default folder name has
            // been set yet.
            if (string.IsNullOrEmpty(_defaultReportFolderName))
            {
                _defaultReportFolderName = UIStrings.Default_ITADatabase_Name;
            }

            // Reassigned on every call so that Enter and Esc in the parent form go to this page's
            // Next and Cancel buttons.
            ParentForm.AcceptButton = this.btnNext;
            ParentForm.CancelButton = this.btnCancel;

            //Must be called after the textbox has already been created in Load
            this.txtPassword.TextBoxArea.UseSystemPasswordChar = true;

            // Brings the folder controls and Next into line with whatever URL text is now present,
            // including text just restored from the parameters.
            CheckReportServerText();
        }

        #endregion IView Methods

        #region Constructor
        /// <summary>
        /// Builds the designer controls, then wires handlers and validation messages in code.
        /// </summary>
        public ReportServerConfigurationView()
        {
            InitializeComponent();

            // For cultures the environment flags as special-character languages, only the combo's
            // drop-down list gets a different font face.
            if(EnvironmentInfo.IsUserCultureSpecialCharLanguage)
            {
                //Change font face to support Chinese characters.
                this.cmbExistingReportingFolder.DropDownControl.Font = new System.Drawing.Font("Courier New", Single.Parse("8.25"));
            }

            //Hook up event handlers
            btnVerifyConnection.Click += new EventHandler(btnVerifyConnection_Click);
            // The authentication and localization radio buttons are wired to CheckedChanged, so
            // each of them fires when selected or deselected. The folder radio buttons use Click,
            // so they fire only on user clicks and not when code sets Checked.
            btnCancel.Click +=new EventHandler(btnCancel_Click);
            btnNext.Click += new EventHandler(btnNext_Click);
            btnBack.Click += new EventHandler(btnBack_Click);

            //Report Folder Name
            rBtnCreateNewFolder.Click += new EventHandler(rBtnReportFolderType_Click);
            rBtnUseExistingFolder.Click += new EventHandler(rBtnReportFolderType_Click);

            //Authentication Type
            rBtnStoredCredentials.CheckedChanged += new EventHandler(rBtnAuthType_Click);
            rBtnWindowsIntegratedAuth.CheckedChanged += new EventHandler(rBtnAuthType_Click);

            //Localize Report Parameters
            rBtnLocalizeParamNo.CheckedChanged += new EventHandler(rBtnSelectLocalizeParameters_Click);
            rBtnLocalizeParamYes.CheckedChanged += new EventHandler(rBtnSelectLocalizeParameters_Click);

            //TextBox change
            this.txtServerURL.TextBoxArea.TextChanged+=new EventHandler(ReportServerURL_TextChanged);

            //Validation Provider
            this.vpInputValidator.DefaultValidationMessages.RequiredField = UIStrings.FieldIsRequired;
            // These defaults apply to every criterion. The new-folder criterion gets its own regex
            // message so the user sees which characters are not allowed.
            this.vpInputValidator.DefaultValidationMessages.DataType = UIStrings.InvalidValue;
            this.vpInputValidator.DefaultValidationMessages.RegularExpression = UIStrings.InvalidValue;
            this.recCreateNewReportFolder.CustomValidationMessages.RegularExpression = UIStrings.ReportServerFolderNameCriteriaError;
            // The designer leaves this expression empty, and it is set here from
            // ReportFolderNameRegEx before any validation can run.
            this.recCreateNewReportFolder.RegularExpression = ReportFolderNameRegEx;

            //Report server verification complete event
            ReportServerVerificationCompleteEvent += new EventHandler<CompleteEventArgs>(ReportServerConfigurationView_ReportServerVerificationCompleteEvent);
        }

        /// <summary>
        /// Pattern for a new report folder name: one or more characters, none of which may be ; ? :
        /// @ &amp; = + $ , \ * &lt; &gt; | " or /. For example, "Reports 2" matches, while "a/b" or
        /// an empty string fails.
        /// </summary>
        public string ReportFolderNameRegEx
        {
            get
            {
                return @"^[^;?:@&=+$,\\*<>|""/,]+$";
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Title and help text the wizard shows for this page, taken from UIStrings.
        /// </summary>
        public override string PageTitle
        {
            get
            {
                return UIStrings.ReportingServer_Configuration;
            }
        }

        public override string HelpText
        {
            get
            {
                return UIStrings.Specify_Report_Server;
            }
        }

        /// <summary>
        /// Keeps the two folder radio buttons opposite to each other. Choosing existing while the
        /// combo has no items, and no listing is already running, starts loading the folder list
        /// from the server.
        /// </summary>
        private bool UseExisting
        {
            set
            {
                rBtnUseExistingFolder.Checked = value;
                rBtnCreateNewFolder.Checked = !value;

                if (rBtnUseExistingFolder.Checked && cmbExistingReportingFolder.Items.Count == 0 && !_isPopulatingFolderNames)
                {
                    PopulateReportFolderNames();                    
                }
            }
            get
            {
                return rBtnUseExistingFolder.Checked;
            }
           
        }

        /// <summary>
        /// Enables exactly one of the two folder inputs: the combo when true, the new-folder text
        /// box when false.
        /// </summary>
        private bool EnableUseExisting
        {
            set
            {
                cmbExistingReportingFolder.Enabled = value;
                txtCreateNewReportFolder.Enabled = !value;
            }
        }
       
        /// <summary>
        /// Turns the whole folder section on or off, including both radio buttons and both inputs.
        /// </summary>
        private bool EnableReportFolderName
        {
            set
            {
                rBtnUseExistingFolder.Enabled = value;
                rBtnCreateNewFolder.Enabled = value;
                txtCreateNewReportFolder.Enabled = value;
                cmbExistingReportingFolder.Enabled = value;
            }
        }

        //True indicates store credentials is used, false indicates window integrated is used
        private bool StoreCredentials
        {
            // Writing either radio button fires rBtnAuthType_Click through CheckedChanged, which
            // enables or disables the credential fields to match.
            set
            {
                rBtnStoredCredentials.Checked = value;
                rBtnWindowsIntegratedAuth.Checked = !value;
            }
            get
            {
                return rBtnStoredCredentials.Checked;
            }
        }

        /// <summary>
        /// Enables or disables the user name and password labels and boxes together.
        /// </summary>
        private bool EnableStoredCredentials
        {
            set
            {
                lblUserName.Enabled = value;
                lblPassword.Enabled = value;
                txtUserName.Enabled = value;
                txtPassword.Enabled = value;
            }
        }

        /// <summary>
        /// True when Yes is selected. The setter keeps the two localize radio buttons opposite.
        /// </summary>
        private bool LocalizeParameters
        {
            set
            {
                rBtnLocalizeParamYes.Checked = value;
                rBtnLocalizeParamNo.Checked = !value;
            }
            get
            {
                return rBtnLocalizeParamYes.Checked;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Navigation exceptions are logged, and the user stays on the page.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            try
            {
                NavigateWizard(WizardStepEventArgs.Back);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred while navigating to previous view from Report Server configuration view. ", ex);
            }
        }

        /// <summary>
        /// Nothing is written to the parameters and no navigation happens unless full validation,
        /// including the server round trip, succeeds.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateFormComplete())
                {
                    UpdateITAConfigurationParameters(SimWizardContext.Current.InstallManager.ITAConfigParams);
                    NavigateWizard(WizardStepEventArgs.Next);
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred while navigating to next view from Report Server configuration view. ", ex);
            }
        }

        /// <summary>
        /// A button carrying DialogResult.Cancel would close the parent form directly. Clearing
        /// both values leaves closing to the wizard's Cancel navigation.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (btnCancel.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    btnCancel.DialogResult = System.Windows.Forms.DialogResult.None;
                    this.ParentForm.DialogResult = System.Windows.Forms.DialogResult.None;
                }

                // Navigate Wizard to cancel.
                NavigateWizard(WizardStepEventArgs.Cancel);
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred when Report Server configuration canceled. ", ex);
            }
        }

        /// <summary>
        /// ToggleFolderCreateNew(false) runs on every click of Use Existing, so the folder list is
        /// reloaded from the server each time unless a listing is already running.
        /// </summary>
        private void rBtnReportFolderType_Click(object sender, EventArgs e)
        {
            if (sender.Equals(rBtnCreateNewFolder))
            {
                ToggleFolderCreateNew(true);                
            }
            else
            {
                ToggleFolderCreateNew(false);
            }

            // Whichever input is turned off also has its validation mark cleared, so no error icon
            // stays on a control the user cannot edit.
            if (rBtnCreateNewFolder.Checked)
            {
                //Disable the dropdown
                EnableUseExisting = false;
                vpInputValidator.SetValidationError(cmbExistingReportingFolder, string.Empty);
            }
            else
            {
                EnableUseExisting = true;
                vpInputValidator.SetValidationError(txtCreateNewReportFolder, String.Empty);
            }
        }

        /// <summary>
        /// Switching to Windows authentication disables the credential boxes and removes any
        /// validation error already shown on them.
        /// </summary>
        private void rBtnAuthType_Click(object sender, EventArgs e)
        {
            if (rBtnStoredCredentials.Checked)
            {
                EnableStoredCredentials = true;
            }
            else
            {
                EnableStoredCredentials = false;
                vpInputValidator.SetValidationError(txtUserName, "");
                vpInputValidator.SetValidationError(txtPassword, "");
            }
        }

        private void rBtnSelectLocalizeParameters_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The URL must pass format validation first. This check runs with _isNextButtonClicked
        /// false, so it tests only the connection.
        /// </summary>
        private void btnVerifyConnection_Click(object sender, EventArgs e)
        {
            if (ValidateReportServerURL(txtServerURL))
            {
                VerifyReportServerConfiguration();
            }
        }

        /// <summary>
        /// Fires on every keystroke in the URL box.
        /// </summary>
        private void ReportServerURL_TextChanged(object sender, EventArgs e)
        {
            //make sure that the report server text is not all spaces            
            CheckReportServerText();            
        }

        /// <summary>
        /// Checks if the Report Server textBox has no text and disables the navigation controls if required.
        /// </summary>
        private void CheckReportServerText()
        {
            // Only a wholly empty box counts as empty here. Whitespace-only text still enables
            // Next and is rejected later by the URL criterion, which trims.
            if (!string.IsNullOrEmpty(txtServerURL.TextBoxArea.Text))
            {
                // The whole section is enabled first, and then one of the two inputs is disabled
                // again to match the selected radio button.
                EnableReportFolderName = true;
                if (rBtnUseExistingFolder.Checked)
                {
                    EnableUseExisting = true;
                }
                else
                {
                    EnableUseExisting = false;
                }

                btnNext.Enabled = true;
            }
            else
            {
                EnableReportFolderName = false;
                btnNext.Enabled = false;
            }
        }
       
        #region Highlight Xceed.Editors Comboboxes       

        /// <summary>
        /// Called when the combobox gains focus, highlights the combobox textarea.
        /// </summary>
        /// <param name="sender">combo box</param>
        /// <param name="e">event args</param>
        private void EnterFocus(object sender, EventArgs e)
        {
            // Highlighting applies only to combos whose drop-down button is visible.
            if (sender is WinComboBox)
            {
                WinComboBox combo = (WinComboBox)sender;

                if (combo.DropDownButton.Visible)
                {
                    combo.TextBoxArea.BackColor = System.Drawing.SystemColors.Highlight;
                    combo.TextBoxArea.ForeColor = SystemColors.HighlightText;
                }
            }
        }

        /// <summary>
        /// Called when the combobox loses focus, removes the highlight from the combobox textarea.
        /// </summary>
        /// <param name="sender">combo box</param>
        /// <param name="e">event args</param>
        private void LeaveFocus(object sender, EventArgs e)
        {
            if (sender is WinComboBox)
            {
                WinComboBox combo = (WinComboBox)sender;

                // Restores the normal window colours that EnterFocus replaced.
                if (combo.DropDownButton.Visible)
                {
                    combo.TextBoxArea.BackColor = System.Drawing.SystemColors.Window;
                    combo.TextBoxArea.ForeColor = System.Drawing.SystemColors.WindowText;
                }
            }
        }
        #endregion
        #endregion Event Handlers

        #region Private\Protected Support Routines
        /// <summary>
        /// Called when installation manager loads all the parameters that are persisted in a data file.
        /// </summary>
        /// <param name="itaParams">Reference to ITA Configuration Parametrs</param>
        private void PopulateITAConfiguationParameters(ITAConfigurationParameters itaParams)
        {
            // Holds the folder name to prefill into the new-folder box, which is the default name
            // when none was persisted.
            string folderName = string.Empty;

            // A null parameter object leaves every control as the designer set it.
            if (itaParams != null)
            {
                //Empty existing combo box.
                cmbExistingReportingFolder.Items.Clear();

                //Populate the server URL
                txtServerURL.TextBoxArea.Text = itaParams.ITAReportServerName;

                //Populate report folder name
                folderName = string.IsNullOrEmpty(itaParams.ITAReportFolderName) ? UIStrings.Default_ITADatabase_Name : itaParams.ITAReportFolderName;

                //Enable\Disable between use existing report server folder and create a new folder.
                UseExisting = itaParams.UseExistingITAReportServerFolder;

                // Combo items are one-element object arrays, the same shape that later code reads
                // back through ((object[])Values)[0]. The folder-listing thread reads the
                // selection through Invoke, so a name restored here can become its
                // lastSelectedValue and be reselected once the server's list arrives.
                if (UseExisting)
                {
                    if (!string.IsNullOrEmpty(itaParams.ITAReportFolderName))
                    {
                        //Populate the combo existing report folder box.
                        cmbExistingReportingFolder.Items.Add(new object[] { itaParams.ITAReportFolderName });

                        //Select the first item in the combo box
                        cmbExistingReportingFolder.SelectedIndex = 0;
                    }
                }
                else
                {
                    //Create New Folder radio button priority is low in this case. You need to prefill with the default value.
                    rBtnCreateNewFolder.Checked = !itaParams.UseExistingITAReportServerFolder;
                    // Only the new-folder branch prefills text. In the existing-folder branch the
                    // combo shows the persisted name or nothing.
                    txtCreateNewReportFolder.TextBoxArea.Text = folderName;
                }

                //Enable\Disable between store credentials and use window integrated security
                if (itaParams.ITAReportServerUseWindowsAuthentication)
                {
                    // Setting StoreCredentials fires the authentication handler, which enables or
                    // disables the credential boxes. Only the user name is restored; the password
                    // box is left as it is.
                    StoreCredentials = false;
                }
                else
                {
                    txtUserName.TextBoxArea.Text = itaParams.ITAReportServerUserName;
                    StoreCredentials = true;
                }

                //Enable\Disable between localizing report parameters.
                if (itaParams.LocalizeReportParamters)
                {
                    // Restores the Yes/No choice for localizing report parameters.
                    LocalizeParameters = true;
                }
                else
                {
                    LocalizeParameters = false;
                }
            }
        }

        /// <summary>
        /// Called when the user clicks next in the view to persist the data specified in the UI.
        /// </summary>
        /// <param name="itaParams">Reference to ITA Configuration Parametrs</param>
        private void UpdateITAConfigurationParameters(ITAConfigurationParameters itaParams)
        {
            //ITA Report Folder Name
            if (rBtnUseExistingFolder.Checked)
            {
                // With an existing folder, the name is whatever text the combo shows. Free text is
                // turned off, so this is normally a listed folder.
                itaParams.ITAReportFolderName = cmbExistingReportingFolder.TextBoxArea.Text;
            }
            else
            {
                // With a new folder, the name is the text typed into the new-folder box.
                itaParams.ITAReportFolderName = txtCreateNewReportFolder.TextBoxArea.Text;
            }

            //ITA Report Server Name
            itaParams.ITAReportServerName =  txtServerURL.TextBoxArea.Text;

            //UseExistingITAReportServerFolder
            itaParams.UseExistingITAReportServerFolder =  rBtnUseExistingFolder.Checked;

            //Report Server Name
            if (!StoreCredentials)
            {
                // The user name is written only when stored credentials are used, so choosing
                // Windows authentication leaves any earlier user name in the parameters.
                itaParams.ITAReportServerUseWindowsAuthentication = true;
            }
            else
            {
                itaParams.ITAReportServerUseWindowsAuthentication = false;
                // The password is not put into itaParams. It goes, encrypted by
                // Utils.GetEncryptedPassword, into the configuration manager's
                // ITAStoredCredentialPassword.
                itaParams.ITAReportServerUserName = txtUserName.TextBoxArea.Text;
                //Stored encrypted password
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.ITAStoredCredentialPassword = Utils.GetEncryptedPassword(txtPassword.TextBoxArea.Text);
            }

            //Localize Report Parameters
            if (LocalizeParameters)
            {
                // Writes the Yes/No choice for localizing report parameters back to the
                // parameters.
                itaParams.LocalizeReportParamters = true;
            }
            else
            {
                // Not localizing is saved as false.
                itaParams.LocalizeReportParamters = false;
            }
            
            // Reporting Server SQL Version.
            itaParams.ITASQLDBVersion = SimWizardContext.Current.InstallManager.ITAConfigurationManager.ReportServerSQLVersion;
        }
        
        /// <summary>
        /// Perform complete form validation.
        /// </summary>
        /// <returns>true on success, false on failure.</returns>
        private bool ValidateFormComplete()
        {
            // Each check only clears this flag and does not return early, so every invalid field
            // gets its error mark in a single pass.
            bool isValid = true;
            try
            {
                //Server URL Text Box
                if (!ValidateReportServerURL(txtServerURL))
                {
                    // A URL that fails its checks blocks Next, but the folder and credential
                    // checks below still run and mark their fields.
                    isValid = false;
                }

                //Report Folder Control
                if (rBtnUseExistingFolder.Checked)
                {
                    // Only the folder input that matches the selected radio button is validated.
                    if (!ValidateExistingReportFolderName(cmbExistingReportingFolder))
                    {
                        isValid = false;
                    }
                }
                else if (!ValidateNewReportFolder(txtCreateNewReportFolder))
                {
                    // A new folder name must match ReportFolderNameRegEx and stay within 60
                    // characters.
                    isValid = false;
                }

                //Store Credentials
                if (rBtnStoredCredentials.Checked)
                {
                    //User Name TextBox
                    if (!ValidateUserName(txtUserName))
                    {
                        // User name and password are checked only for stored credentials. Windows
                        // authentication needs neither.
                        isValid = false;
                    }

                    //Password TextBox
                    if (!ValidatePassword(txtPassword))
                    {
                        // A missing or over-long password blocks Next just as a bad user name
                        // does.
                        isValid = false;
                    }
                }
                //Windows Integrated security is use; no validation is required
                
                //Verify the connection to Report Server
                if (isValid)
                {                    
                    // When the view is created, VerifyReportServerConfiguration shows the progress
                    // dialog modally and returns only after the completion handler closes it. By
                    // then the handler has set _isConnectionSuccessful from the worker's message,
                    // so the next step reads the final result.
                    _isNextButtonClicked = true;
                    VerifyReportServerConfiguration();

                    //Use the result of Report Server verification to tell the system whether the server details are valid or not.

                    isValid = _isConnectionSuccessful;

                    // Reset so that a later Verify button check again tests only the connection.
                    _isNextButtonClicked = false;
                }

                //If reporting SQL version does not matches analysis server stop
                if (isValid && !ValidateSQLServerVersion())
                {
                    // The versions compared here were set during the server check:
                    // ReportServerSQLVersion is assigned only when the worker passed every check.
                    isValid = false;
                }

                // True only if every field, the server check and the version match all passed.
                return isValid;
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Exception occurred while validating Report Server configuration controls. ", ex);
                // Any exception during validation is logged and counts as invalid, so the page
                // stays open.
                return false;
            }
        }

        /// <summary>
        /// Validate the URL followed by http and advanced format
        /// </summary>
        /// <param name="_txtReportServerURL"></param>
        /// <returns></returns>
        public bool ValidateReportServerURL(WinTextBox _txtReportServerURL)
        {
            // The criterion requires a non-empty trimmed string. A failure here returns before the
            // format checks.
            vpInputValidator.SetValidationExpression(_txtReportServerURL, dtcReportServerURL);

            // When validation fails, the provider shows its own message, so no error is set here.
            if (!vpInputValidator.Validate(_txtReportServerURL, false, false))
            {
                return false;
            }

            string url = _txtReportServerURL.TextBoxArea.Text;
            Uri report_server_uri;
            if (!(Uri.TryCreate(url, UriKind.Absolute, out report_server_uri)
                && (report_server_uri.Scheme == Uri.UriSchemeHttp || report_server_uri.Scheme == Uri.UriSchemeHttps)))
            {
                vpInputValidator.SetValidationError(_txtReportServerURL, UIStrings.ReportServerURLFormatError);
                return false;
            }

            if (!url.EndsWith("/"))
            {
                vpInputValidator.SetValidationError(_txtReportServerURL, UIStrings.ReportServerURL_EndWithError);
                return false;
            }

            // The length limit is checked last, so an over-long URL that is also malformed reports
            // the format error first.
            if (_txtReportServerURL.TextBoxArea.Text.Length > _maxReportServerURLLength)
            {
                // A URL longer than 81 characters gets the maximum-length message.
                vpInputValidator.SetValidationError(_txtReportServerURL, UIStrings.MaximumReportServerURLLength);
                return false;
            }

            // All four URL checks passed.
            return true;
        }

        /// <summary>
        /// Validate the existing report combo box
        /// </summary>
        /// <param name="_cmbExistingFolderName"></param>
        /// <returns></returns>
        public bool ValidateExistingReportFolderName(WinComboBox _cmbExistingFolderName)
        {
            // This criterion has RequiredField false, so an empty combo text is not rejected by
            // this check.
            vpInputValidator.SetValidationExpression(_cmbExistingFolderName, dtcExistingFolderName);

            // The provider shows its own message when the combo text fails the criterion.
            if (!vpInputValidator.Validate(_cmbExistingFolderName, false, false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validate the new report folder name
        /// </summary>
        /// <param name="_txtFolderName"></param>
        /// <returns></returns>
        public bool ValidateNewReportFolder(WinTextBox _txtFolderName)
        {
            // The criterion combines the required-field rule with ReportFolderNameRegEx, and its
            // failure shows the custom folder-name message.
            vpInputValidator.SetValidationExpression(_txtFolderName, recCreateNewReportFolder);

            if (!vpInputValidator.Validate(_txtFolderName, false, false))
            {
                return false;
            }

            // A name that matches the pattern but is longer than 60 characters gets a separate
            // maximum-length message.
            if (_txtFolderName.TextBoxArea.Text.Length > _maxReportFolderNameLength)
            {
                vpInputValidator.SetValidationError(_txtFolderName, UIStrings.MaximumReportFolderNameLength);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validate the User Name field
        /// Sets a validation error if failure
        /// <param name="_txtUserName">Textbox containing username</param>
        /// </summary>
        public bool ValidateUserName(WinTextBox _txtUserName)
        {
            // Required field first, then the 20-character limit checked below.
            vpInputValidator.SetValidationExpression(_txtUserName, dtcUserName);

            if (!vpInputValidator.Validate(_txtUserName, false, false))
            {
                return false;
            }

            // Over 20 characters sets the maximum-length error.
            if (_txtUserName.TextBoxArea.Text.Length > _maxUserNameLength)
            {
                vpInputValidator.SetValidationError(_txtUserName, UIStrings.MaximumUserNameLength);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validate the Password field
        /// Sets a validation error if failure
        /// <param name="_txtPassword">Textbox containing password</param>
        /// </summary>
        public bool ValidatePassword(WinTextBox _txtPassword)
        {
            // Required field first, then the 127-character limit checked below.
            vpInputValidator.SetValidationExpression(_txtPassword, dtcCriterionPassword);

            if (!vpInputValidator.Validate(_txtPassword, false, false))
            {
                return false;
            }

            // Over 127 characters sets the maximum-length error.
            if (_txtPassword.TextBoxArea.Text.Length > _maxPasswordLength)
            {
                vpInputValidator.SetValidationError(_txtPassword, UIStrings.MaximumPasswordLength);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validate the report server SQL version against analysis server SQL version.
        /// This is required because migrating CMDB data across version is not possible.
        /// </summary>
        /// <returns>true if sql versions match, else false</returns>
        public bool ValidateSQLServerVersion()
        {
            // The static String.Equals treats two nulls as equal and a null against a value as
            // unequal. On a mismatch the user is told and Next is blocked.
            if (!System.String.Equals(SimWizardContext.Current.InstallManager.ITAConfigurationManager.AnalysisServerSQLVersion, SimWizardContext.Current.InstallManager.ITAConfigurationManager.ReportServerSQLVersion))
            {
                // The message names the application server from the current skin.
                SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.Analysis_ReportServerVersionError, SimSkin.Current.AppServerName), SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand));
                return false;
            }

            return true;
        }       

        /// <summary>
        /// Verify Report Server Configuration Parameters
        /// </summary>
        private void VerifyReportServerConnection()
        {
            // The Windows identity of this thread is kept from flowing into asynchronous work
            // started during the check. Undo in the finally block restores the flow on every exit
            // path, including exceptions, and runs on the same thread that suppressed it, as
            // AsyncFlowControl requires. Mono has no Windows identity to flow and throws
            // NotSupportedException; there nothing is suppressed or undone.
            AsyncFlowControl? impersonationContext = null;
            // Suppression is attempted before the try block so that the finally block can tell,
            // from HasValue, whether there is anything to undo.
            try { impersonationContext = System.Security.SecurityContext.SuppressFlowWindowsIdentity(); }
            catch (NotSupportedException) { }
            try
            {
                // Logged at the start of every check.
                LogActivity.ReportInfo(string.Format("Report Server Configuration View - Verify report server connection"));

                //Create report server configuration object
                ReportServerConfiguration reportServerConfiguration = new ReportServerConfiguration(txtServerURL.TextBoxArea.Text, SimWizardContext.Current.InstallManager.ConfigParams.NsUserName, SimWizardContext.Current.InstallManager.ConfigParams.NsPassword);

                //Clean the reporting server SQL version.
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.ReportServerSQLVersion = String.Empty;

                //Verfy Report Server Connection.
                _isConnectionSuccessful = reportServerConfiguration.VerifyConnection();

                //Even the connection is successful check if the Create New Report Folder already exist ie valid only for Next button click
                if (_isConnectionSuccessful && this._isNextButtonClicked)
                {
                    //Check if Report Folder already exist and ask user to agree to use the same folder
                    if (rBtnCreateNewFolder.Checked)
                    {
                        // The folder is looked up under the root path "/". A new folder that
                        // already exists counts as a failure, and the message tells the user it is
                        // already there.
                        if (reportServerConfiguration.IsFolderExists(txtCreateNewReportFolder.TextBoxArea.Text, "/"))
                        {
                            _errorMessage = string.Format(UIStrings.FolderExistsOnReportServer, txtCreateNewReportFolder.TextBoxArea.Text, txtServerURL.TextBoxArea.Text, Environment.NewLine);

                            // Every path raises the event with CompletedSuccess. Success or
                            // failure is carried only by _errorMessage, which the handler
                            // inspects.
                            ReportServerVerificationCompleteEvent.Invoke(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
                            return;
                        }
                    }
                    else if (rBtnUseExistingFolder.Checked)
                    {
                        // An existing folder must still be on the server. Its name comes from the
                        // first value of the selected combo item.
                        if (!reportServerConfiguration.IsFolderExists(((object[])cmbExistingReportingFolder.SelectedItem.Values)[0].ToString(), "/"))
                        {
                            // The message names the missing folder, so the handler reports this
                            // run as a failure.
                            _errorMessage = string.Format(UIStrings.ReportFolderDoesNotExists, ((object[])cmbExistingReportingFolder.SelectedItem.Values)[0].ToString(), Environment.NewLine);
                            ReportServerVerificationCompleteEvent.Invoke(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
                            return;
                        }
                    }

                    //Check sql version
                    if (!IsSQLVersionValid(reportServerConfiguration.ReportServerVersion))
                    {
                        // Returned when IsSQLVersionValid rejects the server's SQL version for the
                        // product version being installed.
                        _errorMessage = string.Format(UIStrings.SQLUnsupported_for_Below_Platform_7_5, SimSkin.Current.AppServerName);
                        ReportServerVerificationCompleteEvent.Invoke(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
                        return;                        
                    }

                    //Assign the report server SQL version.
                    SimWizardContext.Current.InstallManager.ITAConfigurationManager.ReportServerSQLVersion = reportServerConfiguration.ReportServerVersion;
                    // The version and browser role are stored only after the folder and version
                    // checks pass.
                    SimWizardContext.Current.InstallManager.ITAConfigParams.ITARSBrowserRole = reportServerConfiguration.RSBrowserRole;
                }
              
                // For a Verify button check, or once every Next check has passed, the
                // configuration object's ErrorMessage decides the outcome. The handler treats an
                // empty message as success.
                _errorMessage = reportServerConfiguration.ErrorMessage;
                // Raised on the worker thread. The handler marshals itself to the UI thread.
                ReportServerVerificationCompleteEvent.Invoke(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
            }
            catch (Exception ex)
            {
                // Any exception becomes a generic connection failure for the URL, and the
                // exception message is only logged.
                _errorMessage = string.Format(UIStrings.FailedToConnectRSServer, txtServerURL.TextBoxArea.Text);
                LogActivity.ReportInfo(string.Format("Report Server Configuration View - Verify report server configuration. Reason- {0}", ex.Message));
                // The event is still raised here so that the handler closes the dialog and
                // re-enables the buttons.
                ReportServerVerificationCompleteEvent.Invoke(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
            }
            finally
            {
                // Runs on every exit path, including the early returns.
                if (impersonationContext.HasValue) impersonationContext.Value.Undo();
            }
        }

        /// <summary>
        /// Raised from the worker thread, so all the UI work is done through Invoke.
        /// </summary>
        private void ReportServerConfigurationView_ReportServerVerificationCompleteEvent(object sender, CompleteEventArgs e)
        {
            // Re-enables navigation and closes the modal dialog, which releases the ShowDialog
            // call that ValidateFormComplete or the Verify button is waiting on.
            this.Invoke((MethodInvoker)delegate
                {
                    btnNext.Enabled = true;
                    btnBack.Enabled = true;
                    _dlgVerifyRSServerConnection.ProgressPercentage = 100;
                    _dlgVerifyRSServerConnection.CloseDialog();

                    // This overwrites whatever the worker stored: any message, including a folder
                    // or version error on an otherwise good connection, counts as failure.
                    _isConnectionSuccessful = string.IsNullOrEmpty(_errorMessage);
                    
                    if (!string.IsNullOrEmpty(_errorMessage))
                    {
                        SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(_errorMessage, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand), DialogResult.OK, null);
                    }

                    // Cleared so that the next check starts without this run's message.
                    _errorMessage = string.Empty;
                });
            }

        /// <summary>
        /// Starts the worker before showing the dialog. The dialog is closed by the completion
        /// handler or by its own Cancel button.
        /// </summary>
        private void VerifyReportServerConfiguration()
        {
            LogActivity.ReportInfo(string.Format("Report Server Configuration View - Verify and Configure ITA server"));

            // A new dialog for each check. The completion handler closes the instance stored here.
            _dlgVerifyRSServerConnection = new WorkingDialog(UIStrings.VerifyingReportServerConnection);
            // The worker runs the whole check. An abort from the Cancel button is caught here and
            // logged.
            _validateRSConfigurations = new Thread(delegate()
            {
                try
                {
                    VerifyReportServerConnection();
                }
                catch (ThreadAbortException)
                {
                    LogActivity.ReportInfo("Report server verification aborting");
                }
            });

            // The worker builds its messages from UIStrings, so it is given the installer's
            // culture.
            _validateRSConfigurations.CurrentCulture = EnvironmentInfo.Culture;
            _validateRSConfigurations.CurrentUICulture = EnvironmentInfo.Culture;
            // The worker is started before the dialog is shown.
            _validateRSConfigurations.Start();

            _dlgVerifyRSServerConnection.ShowCancelButton = true;
            // An aborted worker may never raise the completion event, so Cancel marks the check
            // failed and re-enables the buttons itself.
            _dlgVerifyRSServerConnection.CancelClick += delegate(object sender1, EventArgs eArgs)
            {
                _validateRSConfigurations.Abort();
                _isConnectionSuccessful = false;
                btnBack.Enabled = true;
                btnNext.Enabled = true;
            };
          
            // The dialog starts at 10 percent and advances on its own until the handler sets 100.
            _dlgVerifyRSServerConnection.ProgressPercentage = 10;
            _dlgVerifyRSServerConnection.AutoProgress = true;

            // Only when the control handle exists is the dialog shown. ShowDialog blocks inside
            // this Invoke until the dialog is closed.
            if (Created)
            {
                this.Invoke((MethodInvoker)delegate
                {
                    btnBack.Enabled = false;
                    btnNext.Enabled = false;
                    _dlgVerifyRSServerConnection.ShowDialog(this);
                });
            }
        }

        /// <summary>
        /// Populates all report name folders from the server into the UI combo box.
        /// Launches a thread to complete the task as this will be a long running task.
        /// </summary>
        private void PopulateReportFolderNames()
        {
            //No user interaction on all UI controls while in use
            tbltPnlMain.Enabled = false;
            // Written inside the thread's first Invoke and read later when choosing which folder
            // to select.
            string lastSelectedValue = string.Empty;
            // Built on the calling thread, so the URL is read from the text box before the worker
            // starts.
            ReportServerConfiguration reportServerConfig = new ReportServerConfiguration(txtServerURL.TextBoxArea.Text, SimWizardContext.Current.InstallManager.ConfigParams.NsUserName, SimWizardContext.Current.InstallManager.ConfigParams.NsPassword);

            // Only the network calls run on the worker. Every control access is marshalled back
            // through Invoke or BeginInvoke.
            _populateFolderNames = new Thread(delegate()
            {
                // Set first, so that ToggleFolderCreateNew(false) in the later Invoke does not
                // start another listing.
                _isPopulatingFolderNames = true;
                // Logs which server the folder names are being read from.
                LogActivity.ReportInfo(string.Format("Report Server Configuration View - Populate folder names from server server {0}", txtServerURL.TextBoxArea.Text));
                // This dialog is non-modal and separate from the one used by the connection check.
                WorkingDialog dlgVerifyConnection = new WorkingDialog(UIStrings.VerifyingReportServerConnection);
                dlgVerifyConnection.ProgressPercentage = 10;
                dlgVerifyConnection.AutoProgress = true;
                dlgVerifyConnection.ShowCancelButton = true;
                // Cancel aborts the listing, clears the flag and resets the folder controls to
                // create-new.
                dlgVerifyConnection.CancelClick += delegate(object sender, EventArgs e)
                {
                    _populateFolderNames.Abort();
                    _isPopulatingFolderNames = false;
                    ToggleFoldersReset();
                    tbltPnlMain.Enabled = true;
                };                

                //Show dialog
                if (Created)
                {
                    // Shown non-modally, so the worker goes on to contact the server.
                    this.Invoke((MethodInvoker)delegate
                    {
                        dlgVerifyConnection.Show(this);
                        dlgVerifyConnection.Message = UIStrings.VerifyingReportServerConnection;
                    });
                }

                // Remembers the current selection before clearing, so that a restored or earlier
                // choice can be reselected after the reload.
                this.Invoke((MethodInvoker)delegate
                {
                    lastSelectedValue = cmbExistingReportingFolder.SelectedItem != null ? ((object[])cmbExistingReportingFolder.SelectedItem.Values)[0].ToString() : string.Empty;
                    cmbExistingReportingFolder.Items.Clear();
                    cmbExistingReportingFolder.TextBoxArea.Text = string.Empty;
                });
                
                //Test connection
                if (reportServerConfig.VerifyConnection())
                {
                    if (Created)
                    {
                        // BeginInvoke does not wait, so fetching the folder list starts without
                        // waiting for the dialog text to update.
                        this.BeginInvoke((MethodInvoker)delegate
                        {
                            dlgVerifyConnection.Message = UIStrings.GettingFoldersFromRS;
                        });
                    }
                    // The folder list comes from the report server configuration object.
                    List<string> lstOfExistingFolders = reportServerConfig.ReportServerFolders;

                    if (lstOfExistingFolders != null && lstOfExistingFolders.Count > 0)
                    {
                        // The folders are added and a default is selected in one UI-thread call.
                        this.Invoke((MethodInvoker)delegate
                        {
                            // Switches the radio buttons to existing. With the flag set, this does
                            // not start another listing.
                            ToggleFolderCreateNew(false);
                            
                            //Populate the combo existing report folder box.
                            foreach (string item in lstOfExistingFolders)
                            {
                                // Each folder is stored as a one-element object array.
                                cmbExistingReportingFolder.Items.Add(new object[] { item });                                
                            }

                            bool found = false;
                            string defaultReportFolder = string.Empty;

                            // The selection is chosen in this order: the remembered selection,
                            // then the analysis server database name, then the first folder.
                            if (!string.IsNullOrEmpty(lastSelectedValue))
                            {
                                //This would ensure that the pre-fetched configuration would not override the selected RS folder name.
                                defaultReportFolder = lastSelectedValue;
                            }
                            else
                            {
                                //In case of modify mode or pre-fetch, fill it with default value and override with the corresponding databasename
                                defaultReportFolder = SimWizardContext.Current.InstallManager.ITAConfigParams.ITAAnalysisServerDatabaseName;
                            }
                      
                            // The match ignores case. For example, with folders "Finance" and
                            // "ITA_DB", no remembered selection and a database name of "ita_db",
                            // "ITA_DB" is selected.
                            foreach (ComboBoxItem winCmbItem in cmbExistingReportingFolder.Items)
                            {
                                if (((object[])winCmbItem.Values)[0].ToString().ToLower() == defaultReportFolder.ToLower())
                                {
                                    cmbExistingReportingFolder.SelectedItem = winCmbItem;
                                    found = true;
                                    break;
                                }
                            }

                            //select the first report folder if the analysis server database name was not among the list
                            if (!found)
                            {
                                // The list is known to be non-empty here, so index 0 exists.
                                cmbExistingReportingFolder.SelectedItem = cmbExistingReportingFolder.Items[0];
                            }

                            //Do not allow the user to enter custom value
                            cmbExistingReportingFolder.AllowFreeText = false;
                            
                            //We should reset the folder name when the new server name is different
                            if (((object[])cmbExistingReportingFolder.SelectedItem.Values)[0].Equals(txtCreateNewReportFolder.TextBoxArea.Text))
                            {
                                // The new-folder text is cleared.
                                txtCreateNewReportFolder.TextBoxArea.Text = string.Empty;
                            }
                        });
                    }

                    if (Created)
                    {
                        // Sets the bar to 100, holds the UI thread for 500 ms, then closes the
                        // dialog and re-enables the page.
                        this.Invoke((MethodInvoker)delegate
                        {
                            dlgVerifyConnection.ProgressPercentage = 100;
                            Thread.Sleep(500);
                            dlgVerifyConnection.CloseDialog();
                            tbltPnlMain.Enabled = true;

                            // With no folders, the page switches to create-new, warns the user
                            // when a URL is present, and prefills the default folder name.
                            if (lstOfExistingFolders.Count == 0)
                            {
                                // Switches the page back to create-new.
                                ToggleFolderCreateNew(true);
                                if (!string.IsNullOrEmpty(txtServerURL.TextBoxArea.Text))
                                {
                                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(string.Format(UIStrings.NoFolderExistsOnRS, txtServerURL.TextBoxArea.Text), SimSkin.Current.AppName, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
                                    // The new-folder box gets the default folder name.
                                    txtCreateNewReportFolder.TextBoxArea.Text = _defaultReportFolderName;
                                }
                            }
                        });
                    }
                }
                else //not success
                {
                    // When the connection fails, the configuration object's error message is
                    // logged and shown to the user.
                    if (Created)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            dlgVerifyConnection.ProgressPercentage = 100;
                            dlgVerifyConnection.CloseDialog();
                            LogActivity.ReportError(string.Format("Report Server Configuration View  - Populate folder names: - Connect failed:  {0}", reportServerConfig.ErrorMessage));
                            SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(reportServerConfig.ErrorMessage, SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand));
                            tbltPnlMain.Enabled = true;
                        });

                        //Reset the controls
                        this.Invoke((MethodInvoker)delegate
                        {
                            // Done in a second Invoke after the first one has returned, leaving
                            // the combo empty and disabled, with create-new selected.
                            ToggleFoldersReset();
                        });
                    }
                }
                // Logged when the listing ends, whether it succeeded or failed.
                LogActivity.ReportInfo(string.Format("Report Server Configuration View  - Populate folder names - Completed"));
                // Cleared last on both the success and failure paths. A listing cancelled by abort
                // instead has the flag cleared by the Cancel handler.
                _isPopulatingFolderNames = false;
            });

            _populateFolderNames.CurrentCulture = EnvironmentInfo.Culture;
            _populateFolderNames.CurrentUICulture = EnvironmentInfo.Culture;
            _populateFolderNames.Start();
        }

        /// <summary>
        /// Reset folder controls.
        /// </summary>
        private void ToggleFoldersReset()
        {
            //Reference \ reset this controls only in the case of server change ie report server controls
            cmbExistingReportingFolder.Enabled = false;
            // Clears the combo and its text, so no folder from an earlier server stays selected.
            cmbExistingReportingFolder.Items.Clear();
            // The combo text is emptied along with its items.
            cmbExistingReportingFolder.TextBoxArea.Text = string.Empty;
            // Switches the radio buttons to create-new.
            ToggleFolderCreateNew(true);
        }

        /// <summary>
        /// true selects create-new and enables its text box. false selects existing and enables the
        /// combo.
        /// </summary>
        private void ToggleFolderCreateNew(bool option)
        {
            // Setting Checked from code does not raise the Click handlers these radio buttons are
            // wired to.
            rBtnCreateNewFolder.Checked = option;
            txtCreateNewReportFolder.Enabled = option;

            rBtnUseExistingFolder.Checked = !option;
            cmbExistingReportingFolder.Enabled = !option;

            // Choosing existing reloads the folder list each time, unless a listing is already
            // running.
            if (!option && !_isPopulatingFolderNames)
            {
                // Starts the folder-listing thread.
                PopulateReportFolderNames();
            }
        }

        private bool IsSQLVersionValid(string sqlVersion)
        {

            // The product version being installed is looked up by a fixed product GUID among the
            // components chosen for installation.
            Version simVersion = SimApplicationContext.Current.ProductListingManager.GetProductVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, new Guid("95CDA654-89CF-4012-82B5-00C899290082"));

            // A "2005" server fails for product 7.6.0 or later.
            if (sqlVersion.Equals("2005") && simVersion >= new Version(7, 6, 0))
            {
                return false;
            }
            // "2012" fails below 7.5.0, so 7.4 with "2012" is rejected.
            if (sqlVersion.Equals("2012") && simVersion < new Version(7, 5, 0))
            {
                return false;
            }
            // "2014" fails below 7.6.0, so 7.6 with "2014" passes.
            if (sqlVersion.Equals("2014") && simVersion < new Version(7, 6, 0))
            {
                return false;
            }
            // Any other version string, such as "2008", is accepted.
            return true;
        }

        #endregion Private\Protected Support Routines
    }
}
