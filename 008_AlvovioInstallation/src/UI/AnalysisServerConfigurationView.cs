/*
 * Drives one wizard page where the user names an Analysis Server and picks either a new database
 * name or an existing database on that server. Data moves in one direction on each visit.
 * InitializeView copies the saved ITA configuration into the controls once, and Next or Skip
 * writes the controls back into SimWizardContext's ITAConfigParams. Two background threads do the
 * network work: PopulateDBNames fills the existing-database list, and VerifyDBSetting runs
 * VerifyDBConnectionAndPermissions. Each worker marshals its UI updates through Invoke or
 * BeginInvoke. The verification worker reports through VerifyDatabaseCompleteEvent and the shared
 * _errorMessage field, and the completion handler turns that into _isConnectionSuccessful for
 * ValidateFormComplete to read.
 */
using System;
using System.ComponentModel;
using Microsoft.AnalysisServices.AdomdClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.ITAConfiguration;
using Alvovio.Installation.Logging;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.UI.Controls;
using Xceed.Validation;
using System.Threading;
using System.Text;
using System.Collections.Generic;
using System.Security;

namespace Alvovio.Installation.UI
{
    /// <summary>
    /// Analysis Server Configuration View Class. 
    /// </summary>
    public class AnalysisServerConfigurationView : BaseView, IView
    {
        #region private variables      
        /// <summary>
        /// Guards PopulateITAConfigurationParameters so the saved configuration is loaded into the
        /// controls only on the first InitializeView; later visits keep whatever the user typed.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// The progress dialog of the current verification run. It is created by VerifyDBSetting
        /// and closed by the completion handler or by its own cancel button.
        /// </summary>
        private WorkingDialog _dlgVerifyDBConnection;
        /// <summary>
        /// True while a PopulateDBNames worker runs. UseExisting and ToggleDbCreateNew check it so
        /// that switching options during a population does not start a second one.
        /// </summary>
        private bool _isPopulatingdbs = false;
        private bool _ignoreevents;
        /// <summary>
        /// Set by the worker from VerifyConnection and then overwritten on the UI thread by the
        /// completion handler, which sets it to true only when _errorMessage is empty.
        /// </summary>
        private bool _isConnectionSuccessful;
        /// <summary>
        /// Kept as a field so the dialog's cancel handler, created inside the thread body, can
        /// abort this same thread.
        /// </summary>
        private Thread _populateDatabases;
        /// <summary>
        /// Shared between the verification worker, which writes an error text here, and the
        /// completion handler, which shows the text and then resets it to empty. An empty value
        /// means success.
        /// </summary>
        public string _errorMessage = string.Empty;
        /// <summary>
        /// Set only for the duration of a Next-button verification. With it, the worker also checks
        /// the database and the server version; without it, as for the Verify button, only the
        /// connection is tested.
        /// </summary>
        private bool _isNextButtonClicked;
        /// <summary>
        /// Filled on the first InitializeView and used when a server turns out to have no
        /// databases, to refill the new-database box.
        /// </summary>
        private string _defaultNewDbName = "";
        #endregion

        #region designer variables
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tlpnlMain;
        private System.Windows.Forms.Label lblServerName;
        private Xceed.Editors.WinButton btnBack;
        private Xceed.Editors.WinButton btnNext;
        private Xceed.Editors.WinButton btnCancel;
        private System.Windows.Forms.Label lblDatabaseName;
        private System.Windows.Forms.RadioButton rBtnCreateNew;
        private Xceed.Editors.WinTextBox txtCreateNewDatabase;
        private Xceed.Editors.WinComboBox cmbExistingDatabase;
        private Xceed.Editors.WinButton btnDropDownButton;
        private System.Windows.Forms.Label lbl1;
        private System.Windows.Forms.Label lblServerNameHelpText;
        private Xceed.Validation.ValidationProvider vpInputValidator;
        private Xceed.Validation.DataTypeCriterion dtcServerName;
        private Xceed.Validation.RegularExpressionCriterion recCreateNewDatabase;
        private Xceed.Validation.DataTypeCriterion dtcExistingDatabase;
        private System.Windows.Forms.Label lblDatabaseNameHelpText;
        private Xceed.Editors.WinButton btnRefreshExistingDatabases;
        private Alvovio.Installation.UI.Controls.WrappingRadioButton rBtnUseExisting;
        private System.Windows.Forms.Panel pnlNavigation;
        private System.Windows.Forms.FlowLayoutPanel fltPnl1;
        private System.Windows.Forms.Label lblAutogrow;
        private System.Windows.Forms.PictureBox imgAutogrow;
        private Xceed.Editors.WinButton btnVerifyConnection;
        private Xceed.Editors.WinButton btnSkip;
        private Xceed.Editors.WinTextBox txtServerName;
        #endregion

        /// <summary>
        /// Raised by the verification worker whatever the outcome, always with CompletedSuccess;
        /// the real result travels in _errorMessage. The constructor subscribes this view's own
        /// handler, so raising it has a listener.
        /// </summary>
        public event EventHandler<CompleteEventArgs> VerifyDatabaseCompleteEvent;
        /// <summary>
        /// Upper bound on a new database name length, enforced after the regular-expression check
        /// in ValidateNewDatabaseName.
        /// </summary>
        private int _maxDBNameLength = 100;
        public AnalysisServerConfigurationView()
        {
            InitializeComponent();
            // For cultures flagged as special-character languages, the drop-down list gets a fixed
            // Courier New font. Single.Parse runs under the current culture.
            if (EnvironmentInfo.IsUserCultureSpecialCharLanguage)
            {
                cmbExistingDatabase.DropDownControl.Font = new Font("Courier New",
                    Single.Parse("8.25"));
            }
            vpInputValidator.DefaultValidationMessages.RequiredField = UIStrings.FieldIsRequired;
            vpInputValidator.DefaultValidationMessages.DataType = UIStrings.InvalidValue;
            vpInputValidator.DefaultValidationMessages.RegularExpression = UIStrings.InvalidValue;
            // The new-database criterion gets its own message so a rejected name explains the
            // character rules rather than showing the generic invalid-value text.
            recCreateNewDatabase.CustomValidationMessages.RegularExpression = UIStrings.AnalysisServer_DatabaseNameCriteriaError;
            // Both radio buttons have AutoCheck off in the designer, so this shared Click handler
            // is what actually changes which option is checked.
            rBtnCreateNew.Click += new System.EventHandler(rBtnDatabaseOption_Click);
            rBtnUseExisting.Click += new System.EventHandler(rBtnDatabaseOption_Click);

            txtServerName.TextBoxArea.TextChanged += new System.EventHandler(TextBoxArea_TextChanged);
            cmbExistingDatabase.SelectedItemChanged += new EventHandler(existingDatabase_Changed);
            cmbExistingDatabase.TextBoxArea.TextChanged += new EventHandler(ValidateNextEnabled);
            txtCreateNewDatabase.TextBoxArea.TextChanged += new EventHandler(ValidateNextEnabled);
            this.VerifyDatabaseCompleteEvent += AnalysisServerConfigurationView_VerifyDatabaseCompleteEvent;
            // The designer leaves the criterion's expression empty, so the real pattern is
            // assigned here, after InitializeComponent.
            recCreateNewDatabase.RegularExpression = DatabaseNameRegEx;
        }

        public string DatabaseNameRegEx
        {
            get
            {
                // Accepts one or more characters, none of which is in the bracketed punctuation
                // set. For example "ITA DB" passes but "ITA_DB" fails on the underscore, and an
                // empty string fails because of the plus.
                return @"^[^.,;'`:/\\*|?""_%$!+=()\[\]{}<>]+$";
            }
        }
        void existingDatabase_Changed(object sender, EventArgs e)
        {
     
        }

        #region abstract class members
        /// <summary>
        /// Gets the value of the view TITLE.
        /// </summary>
        public override string PageTitle
        {
            get { return UIStrings.Analysis_Configuration; }
        }

        /// <summary>
        /// Gets the value of the view Help Text.
        /// </summary>
        public override string HelpText
        {
            get { return UIStrings.Specify_Analysis_Server; }
        }

        /// <summary>
        /// Initializes the view with the current ITA configuration parameters.
        /// </summary>
        public override void InitializeView()
        {
            base.InitializeView();
            // Runs before the saved values are loaded, so the options and Next start out disabled
            // when the server box is still empty. The text-change handler updates them once text
            // arrives.
            CheckAnalysisServerText();
            if (string.IsNullOrEmpty(_defaultNewDbName))
            {
                _defaultNewDbName = UIStrings.Default_ITADatabase_Name;
            }
            // Only the first call has an effect because of _initialized.
            PopulateITAConfigurationParameters(SimWizardContext.Current.InstallManager.ITAConfigParams);
            // Pressing Enter triggers Next and Escape triggers Cancel on the hosting form.
            this.ParentForm.AcceptButton = btnNext;
            this.ParentForm.CancelButton = btnCancel;
        }
        #endregion abstract class members

        #region private methods
        /// <summary>
        /// Does actual cleanup on the view as part of UnloadView.
        /// </summary>
        public override void CleanupView()
        {
        }

        private void TextBoxArea_TextChanged(object sender, EventArgs e)
        {
            CheckAnalysisServerText();
        }

        private void ValidateNextEnabled(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gates the page on a non-empty server name. With text, both options and Next are enabled
        /// and only the editor for the checked option is re-enabled; with empty text, every
        /// database control and Next are disabled. btnSkip_Click reads btnNext.Enabled as a sign
        /// that something has been entered.
        /// </summary>
        private void CheckAnalysisServerText()
        {
            if (!String.IsNullOrEmpty(txtServerName.TextBoxArea.Text))
            {
                rBtnUseExisting.Enabled = true;
                rBtnCreateNew.Enabled = true;
                if (rBtnCreateNew.Checked)
                    txtCreateNewDatabase.Enabled = true;
                if (rBtnUseExisting.Checked)
                    cmbExistingDatabase.Enabled = true;
                btnNext.Enabled = true;
            }
            else
            {
                rBtnUseExisting.Enabled = false;
                rBtnCreateNew.Enabled = false;
                txtCreateNewDatabase.Enabled = false;
                cmbExistingDatabase.Enabled = false;
                btnNext.Enabled = false;
            }
        }


        /// <summary>
        /// Order matters: the controls are emptied first, and the skipped flag is set before
        /// UpdateITAConfigurationParameters. That way the emptied values are written back and the
        /// report-server settings are reset too.
        /// </summary>
        private void DeleteITAConfigurations(ITAConfigurationParameters itaParams)
        {
            ClearControlValues();
            itaParams.DeleteITAConfigurations();
            SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITAConfigurationPageSkipped = true;
            UpdateITAConfigurationParameters(SimWizardContext.Current.InstallManager.ITAConfigParams);
        }

        /// <summary>
        /// Resets the page to an empty server and the new-database option with the default name.
        /// Setting UseExisting to false also makes Create New the checked option.
        /// </summary>
        private void ClearControlValues()
        {
            txtServerName.TextBoxArea.Clear();

            cmbExistingDatabase.Items.Clear();
                        
            this.txtServerName.TextBoxArea.Text = this.cmbExistingDatabase.TextBoxArea.Text = string.Empty;
            this.txtCreateNewDatabase.TextBoxArea.Text = UIStrings.Default_ITADatabase_Name;
            UseExisting = false;
        }

        private void PopulateITAConfigurationParameters(ITAConfigurationParameters itaParams)
        {
            if (_initialized == false)
            {
                _initialized = true;

                // The designer makes Create New the checked option, so at this point the setter
                // writes into the new-database box.
                DatabaseName = UIStrings.Default_ITADatabase_Name;
                ITAConfigurationParameters param = itaParams;
                if (null != param)
                {
                    txtServerName.TextBoxArea.Clear();

                    if (!string.IsNullOrEmpty(param.ITAAnalysisServerName))
                        this.txtServerName.TextBoxArea.Text = param.ITAAnalysisServerName;

                    // Setting this to true while the combo is empty can start a PopulateDBNames
                    // worker when the server box already has text. That worker later tries to
                    // reselect the saved name added just below, or reads the same name from
                    // ITAConfigParams.
                    UseExisting = param.UseExistingITAAnalysisServerDatabase;
                    if (UseExisting &&
                        !string.IsNullOrEmpty(param.ITAAnalysisServerDatabaseName))
                    {
                        this.txtCreateNewDatabase.TextBoxArea.Text = string.Empty;
                        cmbExistingDatabase.Items.Add(param.ITAAnalysisServerDatabaseName);
                        cmbExistingDatabase.SelectedIndex = 0;

                    }
                    else
                    {
                        // An empty saved name falls back to the default name, so the box is never
                        // left blank for a new database.
                        txtCreateNewDatabase.TextBoxArea.Text = string.IsNullOrEmpty(param.ITAAnalysisServerDatabaseName) ? UIStrings.Default_ITADatabase_Name : param.ITAAnalysisServerDatabaseName;
                    }
                }
            }
        }


        /// <summary>
        /// Update ITAParams object instance with values.
        /// </summary>
        /// <param name="itaParams"></param>
        private void UpdateITAConfigurationParameters(ITAConfigurationParameters itaParams)
        {
            // Only the control that belongs to the chosen option supplies the database name; the
            // other control's text is ignored.
            if (UseExisting)
            {
                itaParams.ITAAnalysisServerDatabaseName = this.cmbExistingDatabase.TextBoxArea.Text;
            }
            else
            {
                itaParams.ITAAnalysisServerDatabaseName = this.txtCreateNewDatabase.TextBoxArea.Text;
            }
            itaParams.UseExistingITAAnalysisServerDatabase = this.rBtnUseExisting.Checked;
            itaParams.ITAAnalysisServerName = this.txtServerName.TextBoxArea.Text;

            // The flag is true after Skip or DeleteITAConfigurations and false after a successful
            // Next, which clears it before calling this method.
            if (SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITAConfigurationPageSkipped)
            {
                itaParams.ITASQLDBVersion = string.Empty;

                //Report Settings that are not applicable when Skipping ITA Page.
                itaParams.ITAReportFolderName = string.Empty;
                itaParams.ITAReportServerName = string.Empty;
                itaParams.ITAReportServerUserName = string.Empty;
                itaParams.ITAReportServerUseWindowsAuthentication = true;
                itaParams.UseExistingITAReportServerFolder = false;
                itaParams.LocalizeReportParamters = false;
                itaParams.ITASQLDBVersion = string.Empty;
                itaParams.ITARSBrowserRole = string.Empty;
                
                // Tells the configuration manager to drop any report-server settings left over
                // from earlier runs, which the cleared fields above match.
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.ResetITAReportServerConfigurations = true;
            }
        }
        //server name 15 chars
        //instance 16 chars
        //total 32 chars
        //server.domain.name,port\instancename
        //, used for delimiter - port number
        //\ used for delimiter - instance name
        //all else is server.                                 - server name
        private int _maxServerNameLength = 15;
        /// <summary>
        /// Used by ValidateAnalysisServerName for the part after the backslash.
        /// </summary>
        private int _maxInstanceNameLength = 16;
        /// <summary>
        /// Used by ValidateAnalysisServerName on the whole text when an instance part is present.
        /// </summary>
        private int _totalServerNamelength = 32;
        /// <summary>
        /// Based on server name server,instance,port pieces that are found tries to adjust to
        /// proper server,port\instance format
        /// A port is kept only if it is numeric.
        /// </summary>
        /// <param name="serverName">user type server name</param>
        /// <returns>Proper server Name format</returns>
        private string EnsureProperSqlServerNameFormat(string serverName)
        {
            // Collects the result; if parsing throws, the error is logged and whatever was
            // appended so far is returned.
            StringBuilder sb = new StringBuilder();
            try
            {
                //parse string
                string state = "server";
                //build pieces
                StringBuilder server = new StringBuilder();
                StringBuilder port = new StringBuilder();
                StringBuilder instance = new StringBuilder();
                // A small state machine. A comma moves into the port state from any other state,
                // and a backslash moves into the instance state from any other state. Every other
                // character is added to the piece for the current state. For example,
                // "srv\inst,1433" gives server "srv", instance "inst" and port "1433".
                foreach (char letter in serverName)
                {
                    if (state.Equals("port"))
                    {
                        if (letter.Equals('\\'))
                        {
                            state = "instance";
                        }
                        else
                        {
                            port.Append(letter);
                        }
                        continue;
                    }
                    if (state.Equals("instance"))
                    {
                        if (letter.Equals(','))
                        {
                            state = "port";
                        }
                        else
                        {
                            instance.Append(letter);
                        }
                        continue;
                    }
                    if (state.Equals("server"))
                    {
                        if (letter.Equals('\\') || letter.Equals(','))
                        {
                            if (letter.Equals('\\'))
                                state = "instance";
                            if (letter.Equals(','))
                                state = "port";
                            continue;
                        }
                        else
                        {
                            server.Append(letter);
                        }
                    }
                }
				//pattern sequence server,port\instance
                int i = 0;
                if(server.Length != 0)
                    sb.Append(server.ToString());
                // The output always follows the order server,port\instance, so the example gives
                // "srv,1433\inst". A port that does not parse as Int32, as in "srv,abc", is
                // dropped and the result is "srv".
                if (port.Length != 0 && Int32.TryParse(port.ToString(), out i))
                    sb.Append("," + port.ToString());
                if (instance.Length != 0)
                    sb.Append(@"\" + instance.ToString());
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Failed to validate SQL server name format.", exception);
            }
            return sb.ToString();
        }


        /// <summary>
        /// Direct view of the server text box, with no format checks on get or set.
        /// </summary>
        string SqlServerName
        {
            get
            {
                return txtServerName.TextBoxArea.Text;
            }
            set
            {
                this.txtServerName.TextBoxArea.Text = value;
            }
        }


        /// <summary>
        /// Setting the value checks exactly one of the two radio buttons. It starts a database list
        /// population when the existing option is chosen, the list is empty and no population is
        /// already running.
        /// </summary>
        bool UseExisting
        {
            get
            {
                return this.rBtnUseExisting.Checked;
            }
            set
            {
                this.rBtnUseExisting.Checked = value;
                this.rBtnCreateNew.Checked = !value;
                if (rBtnUseExisting.Checked && cmbExistingDatabase.Items.Count == 0 && !_isPopulatingdbs)
                    PopulateDBNames();
            }
        }


        /// <summary>
        /// Reads from and writes to whichever control matches the checked option.
        /// </summary>
        string DatabaseName
        {
            get
            {
                if (rBtnCreateNew.Checked)
                {
                    return txtCreateNewDatabase.TextBoxArea.Text;
                }
                else
                {
                    return cmbExistingDatabase.TextBoxArea.Text;
                }
            }
            set
            {
                if (rBtnCreateNew.Checked)
                {
                    txtCreateNewDatabase.TextBoxArea.Text = value;
                }
                else
                {
                    // Writing into the combo needs AllowFreeText, because the value may not be one
                    // of the listed items.
                    txtCreateNewDatabase.TextBoxArea.Text = string.Empty;
                    cmbExistingDatabase.AllowFreeText = true;
                    cmbExistingDatabase.TextBoxArea.Text = value;
                }
            }
        }

        /// <summary>
        /// Validates the Analysis Server name and its length limits.
        /// </summary>
        public bool ValidateAnalysisServerName(WinTextBox _txtServerName)
        {
            //clear any current errors
            vpInputValidator.SetValidationExpression(_txtServerName, dtcServerName);

            //run default validation
            if (!(vpInputValidator.Validate(_txtServerName, false, false)))
            {
                return false;
            }

            //extra validation - additional length checks
            string serverName = _txtServerName.TextBoxArea.Text;
            // A comma-and-port suffix has no special handling here; it counts toward the
            // 15-character limit.
            if (!serverName.Contains("\\"))
            {
                //length check per rules updatease and schema
                if (serverName.Length > _maxServerNameLength) //15
                {
                    vpInputValidator.SetValidationError(_txtServerName, UIStrings.MaximumServerNameLength);
                    return false;
                }
            }
            else
            {
                //check instance name length
                string[] pieces = serverName.Split(new char[] { '\\' });
                //<serverName>\<instanceName>
                if (pieces.Length > 2)
                {
                    vpInputValidator.SetValidationError(_txtServerName, UIStrings.InvalidServerName);
                    return false;
                }
                if (pieces.Length > 1)
                {
                    if (pieces[0].Length > _maxServerNameLength) //15
                    {
                        vpInputValidator.SetValidationError(_txtServerName, UIStrings.MaximumServerNameLength);
                        return false;
                    }
                    if (pieces[1].Length > _maxInstanceNameLength) //16
                    {
                        vpInputValidator.SetValidationError(_txtServerName, UIStrings.InstanceNameLength);
                        return false;
                    }
                    if (serverName.Length > _totalServerNamelength)//32
                    {
                        vpInputValidator.SetValidationError(_txtServerName, UIStrings.TotalPermittedServerNameLength);
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// The criterion has RequiredField false and trims its input, so an empty or blank combo
        /// text passes this check.
        /// </summary>
        public bool ValidateExistingDatabaseName(WinComboBox _cmbExistingDatabaseName)
        {
            //clear any current errors
            vpInputValidator.SetValidationExpression(_cmbExistingDatabaseName, dtcExistingDatabase);

            //run default validation
            if (!(vpInputValidator.Validate(_cmbExistingDatabaseName, false, false)))
            {
                return false;
            }

            return true;
        }

        public bool ValidateNewDatabaseName(WinTextBox _txtNewDatabaseName)
        {
            // The criterion trims its input and requires a value, and the pattern applies to the
            // trimmed text. The 100-character limit, however, is measured on the untrimmed text.
            vpInputValidator.SetValidationExpression(_txtNewDatabaseName, recCreateNewDatabase);
            if (!(vpInputValidator.Validate(_txtNewDatabaseName, false, false)))
            {
                return false;
            }

            if (_txtNewDatabaseName.TextBoxArea.Text.Length > _maxDBNameLength)
            {
                vpInputValidator.SetValidationError(_txtNewDatabaseName, UIStrings.MaximumDBNameLength);
                return false;
            }

            return true;
        }


        private void rBtnDatabaseOption_Click(object sender, System.EventArgs e)
        {
            // Clicking Create New selects the new option; any other sender, meaning Use Existing,
            // selects the existing one.
            if (sender.Equals(rBtnCreateNew))
            {
                ToggleDbCreateNew(true);
            }
            else
            {
                ToggleDbCreateNew(false);
            }

            if (rBtnUseExisting.Checked)
            {
                txtCreateNewDatabase.Enabled = false;
                // An empty message removes the error icon from the control that has just been
                // disabled, so the hidden option shows no stale error.
                vpInputValidator.SetValidationError(txtCreateNewDatabase, "");
                cmbExistingDatabase.Enabled = true;
            }
            else
            {
                txtCreateNewDatabase.Enabled = true;
                cmbExistingDatabase.Enabled = false;
                vpInputValidator.SetValidationError(cmbExistingDatabase, "");
            }
        }

        private void btnBack_Click(object sender, System.EventArgs e)
        {
            NavigateWizard(WizardStepEventArgs.Back);
        }

        /// <summary>
        /// Handles NEXT button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Only time cancel the next action is if validation failed.
                //
                if (ValidateFormComplete())
                {
                    // This is cleared before the update, so the report-server reset branch in
                    // UpdateITAConfigurationParameters does not run for a configured page.
                    SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITAConfigurationPageSkipped = false;
                    UpdateITAConfigurationParameters(SimWizardContext.Current.InstallManager.ITAConfigParams);
                    // Reached only when field validation, the connection and the database checks
                    // have all passed.
                    NavigateWizard(WizardStepEventArgs.Next);
                }
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Exception occurred while navigating to next view from Analysis Server configuration view. ", exception);
            }
        }

        private void DoPostConnectValidation(ServerValidationInfo info)
        {
            NavigateWizard(WizardStepEventArgs.Next);
        }

        /// <summary>
        /// I need the events DialogResult.Cancel for modal form closure
        /// but also the event handler to deal with the cancel action.
        /// results in loss of form cancelation....populate not found so I can reset
        ///
        /// Form should use CancelButton property
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Clearing the button's and the form's DialogResult keeps the host form from closing
            // by itself. Cancellation then goes through the wizard's navigation instead.
            if (btnCancel.DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                btnCancel.DialogResult = System.Windows.Forms.DialogResult.None;
                this.ParentForm.DialogResult = System.Windows.Forms.DialogResult.None;
            }

            NavigateWizard(WizardStepEventArgs.Cancel);
        }

        private void btnSkip_Click(object sender, EventArgs e)
        {
            // An enabled Next means the server box holds text, so there may be settings to lose;
            // the user is asked first, and No is the default answer.
            if(btnNext.Enabled)
            {
                //Something is already configured, and will be deleted.
                DialogResult userinput = SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(
                    UIStrings.ITAConfigWarningMessage,
                    SimSkin.Current.AppName,
                    MessageBoxButtons.YesNo, 
                    MessageBoxIcon.Asterisk), DialogResult.No);

                if (userinput == System.Windows.Forms.DialogResult.No)
                    return;

                // This both clears the controls and writes the emptied, skipped state into
                // ITAConfigParams before the page moves on.
                DeleteITAConfigurations(SimWizardContext.Current.InstallManager.ITAConfigParams);                
            }

            // Also set when nothing was entered, so the next pages see the page as skipped in both
            // paths.
            SimWizardContext.Current.InstallManager.ITAConfigurationManager.IsITAConfigurationPageSkipped = true;            
            NavigateWizard(WizardStepEventArgs.Next);
        }
        ///
        /// Reset the Existing Data Group and switch to creating a new database.
        /// 
        private void ToggleDbReset()
        {
            //refresh button is disabled
            btnRefreshExistingDatabases.Enabled = false;

            //existing db name dropdowns disabled
            cmbExistingDatabase.Enabled = false;
            // Emptying the list means that a later switch to the existing option triggers a fresh
            // population through UseExisting or ToggleDbCreateNew.
            cmbExistingDatabase.Items.Clear();
            cmbExistingDatabase.TextBoxArea.Text = string.Empty;

            ToggleDbCreateNew(true);
        }

        /// <summary>
        /// True selects Create New, and false selects Use Existing with its combo and refresh
        /// button enabled. Choosing existing with an empty list and no running population starts
        /// PopulateDBNames, so merely showing that option fetches the server's databases.
        /// </summary>
        private void ToggleDbCreateNew(bool option)
        {
            //new
            rBtnCreateNew.Checked = option;
            txtCreateNewDatabase.Enabled = option;

            //existing
            rBtnUseExisting.Checked = !option;
            cmbExistingDatabase.Enabled = !option;
            btnRefreshExistingDatabases.Enabled = !option;
            if(!option && cmbExistingDatabase.Items.Count == 0 && !_isPopulatingdbs)
                PopulateDBNames();
        }

        /// <summary>
        /// The refresh button is disabled right after the worker starts. The worker's success path
        /// enables it again through ToggleDbCreateNew(false) when databases are found.
        /// </summary>
        private void btnRefreshExistingDatabases_Click(object sender, EventArgs e)
        {
            try
            {
                PopulateDBNames();
                this.btnRefreshExistingDatabases.Enabled = false;
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Exception:" + exception.Message, exception);
                // PopulateDBNames disables the main panel before anything that can throw, so the
                // panel is re-enabled here on failure.
                this.tlpnlMain.Enabled = true;
            }
        }


        #endregion private methods

        private void lblServerNameHelpText_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Highlights the combo text while it has focus, but only when its drop-down button is
        /// visible; LeaveFocus restores the normal window colours.
        /// </summary>
        private void EnterFocus(object sender, EventArgs e)
        {
            if (sender is WinComboBox)
            {
                WinComboBox button = (WinComboBox)sender as WinComboBox;
                if (button.DropDownButton.Visible == true)
                {
                    button.TextBoxArea.BackColor = SystemColors.Highlight;
                    button.TextBoxArea.ForeColor = SystemColors.HighlightText;
                }
            }
        }

        private void LeaveFocus(object sender, EventArgs e)
        {
            if (sender is WinComboBox)
            {
                WinComboBox button = (WinComboBox)sender as WinComboBox;
                if (button.DropDownButton.Visible == true)
                {
                    button.TextBoxArea.BackColor = SystemColors.Window;
                    button.TextBoxArea.ForeColor = SystemColors.WindowText;
                }
            }
        }
        private void btnVerifyConnection_Click(object sender, EventArgs e)
        {
            // Only a well-formed server name reaches the connection test. _isNextButtonClicked is
            // false on this path, so only the connection is checked.
            if (ValidateAnalysisServerName(txtServerName))
            {
                VerifyDBSetting();
            }
        }

        /// <summary>
        /// Sets up a new thread for connecting to verifying the DB
        /// and shows the progress dialog while it runs.
        /// </summary>
        private void VerifyDBSetting()
        {

            // A fresh dialog is created for each run, because the completion handler closes the
            // previous one through this field.
            _dlgVerifyDBConnection = new WorkingDialog(UIStrings.VerifyingConnectionToAnlysisServer);

            Thread _verifyDBThread = new Thread(() =>
            {
                try
                {
                    VerifyDBConnectionAndPermissions();
                }
                catch (ThreadAbortException)
                {
                    LogActivity.ReportInfo("VerifyDatabase aborting");
                }
            });
            // The worker uses the installer's culture, so localized messages built on it match the
            // rest of the UI.
            _verifyDBThread.CurrentCulture = EnvironmentInfo.Culture;
            _verifyDBThread.CurrentUICulture = EnvironmentInfo.Culture;
            _verifyDBThread.Start();

            _dlgVerifyDBConnection.ShowCancelButton = true;
            // Cancel aborts the worker and marks the run as failed. Buttons are re-enabled here
            // because an aborted worker does not raise the completion event.
            _dlgVerifyDBConnection.CancelClick += (sender1, eArgs) =>
            {
                _verifyDBThread.Abort();
                _isConnectionSuccessful = false;
                btnBack.Enabled = true;
                btnNext.Enabled = true;
            };

            _dlgVerifyDBConnection.ProgressPercentage = 10;
            _dlgVerifyDBConnection.AutoProgress = true;

            // This is called on the UI thread, so Invoke runs the delegate inline.
            // ValidateFormComplete reads _isConnectionSuccessful right after this returns, so it
            // relies on the dialog call blocking until the completion handler closes it.
            if (this.Created)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    btnBack.Enabled = false;
                    btnNext.Enabled = false;
                    _dlgVerifyDBConnection.ShowDialog(this);
                }));
            }
        }


        /// <summary>
        /// Populates All contents of the Database Name Combo box
        /// </summary>
        private void PopulateDBNames()
        {
            // The whole page is disabled until the worker finishes or fails; each exit path below
            // sets Enabled back to true.
            tlpnlMain.Enabled = false;
            string lastSelectedValue = string.Empty;

            //initialize local params
            AnalysisServerConfiguration analysisServerConfig = new AnalysisServerConfiguration(txtServerName.TextBoxArea.Text,
                SimWizardContext.Current.InstallManager.ConfigParams.NsUserName,
                SimWizardContext.Current.InstallManager.ConfigParams.NsPassword);

            _populateDatabases = new Thread(new ThreadStart(delegate()
            {
                _isPopulatingdbs = true;
                LogActivity.ReportInfo(string.Format("Analysis Server Configuration View - Populate database names. Starting: Database {0}", txtServerName.TextBoxArea.Text));

                WorkingDialog dlgVerifyConnection = new WorkingDialog(UIStrings.VerifyingConnectionToAnlysisServer);
                dlgVerifyConnection.ProgressPercentage = 10;
                dlgVerifyConnection.AutoProgress = true;

                dlgVerifyConnection.ShowCancelButton = true;
                // Cancel aborts the worker, clears the busy flag and falls back to Create New with
                // an empty existing list.
                dlgVerifyConnection.CancelClick += (sender, e) =>
                {
                    _populateDatabases.Abort();
                    _isPopulatingdbs = false;
                    ToggleDbReset();
                    tlpnlMain.Enabled = true;
                };

                if (this.Created)
                {
                    this.Invoke(new MethodInvoker(() =>
                    {
                        dlgVerifyConnection.Show(this);
                        dlgVerifyConnection.Message = UIStrings.VerifyingConnectionToAnlysisServer;
                    }));
                }
                // Remembers the current selection before clearing the list, so the same database
                // can be reselected after the refresh.
                this.Invoke(new MethodInvoker(()=>
                                  {
                                      lastSelectedValue = cmbExistingDatabase.SelectedItem != null ? cmbExistingDatabase.SelectedItem.Values[0].ToString() : string.Empty;
                                      cmbExistingDatabase.Items.Clear();
                                      cmbExistingDatabase.TextBoxArea.Text = string.Empty;
                                  }));

                if (analysisServerConfig.VerifyConnection())
                {

                    if (this.Created)
                    {
                        this.BeginInvoke(new MethodInvoker(() => dlgVerifyConnection.Message = UIStrings.GettingDatabaseFromTheAS));
                    }

                    List<string> lstOfExistingDatabases = analysisServerConfig.AnalysisDatabasesList;

                    if (lstOfExistingDatabases != null && lstOfExistingDatabases.Count > 0)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            // Runs while the list is still empty and _isPopulatingdbs is true, so
                            // switching to the existing option here does not start another
                            // population.
                            ToggleDbCreateNew(false);
                            
                            foreach (string strName in lstOfExistingDatabases)
                            {
                                cmbExistingDatabase.Items.Add(strName);
                            }

                            //Select the database selected by the user previously
                            bool selectionChanged = false;
                            string selectedValue = string.Empty;

                            // Reselection priority: the item selected before the refresh, then the
                            // name saved in ITAConfigParams. Matching ignores case, and the first
                            // item is used when nothing matches. For example, a saved "SalesDB"
                            // matches a listed "salesdb".
                            if (!string.IsNullOrEmpty(lastSelectedValue))
                                selectedValue = lastSelectedValue;
                            else
                                selectedValue = SimWizardContext.Current.InstallManager.ITAConfigParams.ITAAnalysisServerDatabaseName;

                            foreach (ComboBoxItem item in cmbExistingDatabase.Items)
                            {
                                if (item.Values[0].ToString().ToLower() == selectedValue.ToLower())
                                {
                                    cmbExistingDatabase.SelectedItem = item;
                                    selectionChanged = true;
                                    break;
                                }
                            }

                            if (!selectionChanged)
                            {                                
                                cmbExistingDatabase.SelectedItem = cmbExistingDatabase.Items[0];
                                
                            }                            

                            //Clear the new database name if it matches the selected existing database.

                            cmbExistingDatabase.AllowFreeText = false;
                            // A new-database name equal to the chosen existing one is cleared, so
                            // the two options do not both hold the same name.
                            if (cmbExistingDatabase.SelectedItem.Values[0].Equals(txtCreateNewDatabase.TextBoxArea.Text))
                                txtCreateNewDatabase.TextBoxArea.Text = string.Empty;

                        }));
                    }

                    if (this.Created)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            dlgVerifyConnection.ProgressPercentage = 100;
                            // Shows the full progress bar briefly before the dialog closes; this
                            // runs on the UI thread.
                            Thread.Sleep(500);
                            dlgVerifyConnection.CloseDialog();
                            tlpnlMain.Enabled = true;
                            //
                            // No Databases Found, should create DB.
                            // Reset to New DB.
                            //
                            if (lstOfExistingDatabases.Count == 0)
                            {
                                ToggleDbCreateNew(true);

                                if (!string.IsNullOrEmpty(txtServerName.TextBoxArea.Text))
                                {
                                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(
                                        String.Format(UIStrings.Existing_Databases_Not_Found, txtServerName.TextBoxArea.Text, Environment.NewLine),
                                        SimSkin.Current.AppName, MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation));
                                    txtCreateNewDatabase.TextBoxArea.Text = _defaultNewDbName;
                                }
                            }
                        }));
                    }
                    LogActivity.ReportInfo(string.Format("Analysis Server Configuration View  - Populate database names. Database Catalogs found", txtServerName.TextBoxArea.Text));
                }
                else
                {
                    // On a failed connection, the server's error text is logged and shown, and the
                    // existing-database group is reset.
                    if (this.Created)
                    {
                        this.Invoke(new MethodInvoker(() =>
                        {
                            dlgVerifyConnection.ProgressPercentage = 100;
                            dlgVerifyConnection.CloseDialog();
                            LogActivity.ReportError(string.Format("Analysis Server Configuration View  - Populate database names: - Connect failed:  {0}", analysisServerConfig.ErrorMessage));
                            SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(analysisServerConfig.ErrorMessage,
                                SimSkin.Current.AppName, MessageBoxButtons.OK, MessageBoxIcon.Hand)
                                );
                            tlpnlMain.Enabled = true;
                            // backs out if not found
                        }));

                        this.Invoke(new MethodInvoker(() =>
                        {
                            ToggleDbReset();
                        }));
                    }
                }

                LogActivity.ReportInfo(string.Format("Analysis Server Configuration View  - Populate database names - Completed"));
                // Cleared only at the end of the thread body or in the cancel handler, so a second
                // population cannot start while this one is running.
                _isPopulatingdbs = false;
            }));
            _populateDatabases.CurrentCulture = EnvironmentInfo.Culture;
            _populateDatabases.CurrentUICulture = EnvironmentInfo.Culture;
            _populateDatabases.Start();
        }

        /// <summary>
        /// Validates the form fields and, if they are valid, verifies the connection
        /// to the Analysis Server and the database.
        /// </summary>
        /// <returns></returns>
        private bool ValidateFormComplete()
        {
            // Every field is validated even after an earlier one fails, so all error icons show at
            // once. The network check runs only when all of them pass.
            bool dataValid = true;
            try
            {

                //data validation, stop connecting if false
                if (!(ValidateAnalysisServerName(txtServerName)))
                    dataValid = false;

                if (rBtnUseExisting.Checked)
                {
                    if (!(ValidateExistingDatabaseName(cmbExistingDatabase)))
                        dataValid = false;
                }
                else
                {
                    if (!(ValidateNewDatabaseName(txtCreateNewDatabase)))
                        dataValid = false;
                }
                //
                // Passed local validation
                // Verify the Connection and the DB.
                //
                if (dataValid)
                {
                    // Makes the worker run the database-existence and version checks, which only
                    // happen for Next.
                    _isNextButtonClicked = true;
                    VerifyDBSetting();
                    // Reads the value the completion handler stored from _errorMessage.
                    dataValid = _isConnectionSuccessful;
                    _isNextButtonClicked = false;
                }
            }
            catch (Exception exception)
            {
                LogActivity.ReportException("Exception occurred while validating Analysis Server configuration controls. ", exception);
                // Any exception blocks navigation, because btnNext_Click moves on only on true.
                return false;
            }
            return dataValid;
        }

        /// <summary>
        /// Verifies connection and permissions to the Database.
        /// This is called in the background - while the progress dialog is open. Once
        /// complete the view is updated accordingly to the results of the background thread.
        /// </summary>
        private void VerifyDBConnectionAndPermissions()
        {
            // Stops the Windows identity from flowing to work started from this thread. The
            // returned AsyncFlowControl must be undone on the same thread, which the finally block
            // does. Mono has no Windows identity to flow and throws NotSupportedException; there
            // nothing is suppressed or undone.
            AsyncFlowControl? context = null;
            try { context = SecurityContext.SuppressFlowWindowsIdentity(); }
            catch (NotSupportedException) { }
            try
            {
                //initialize local params
                LogActivity.ReportInfo(string.Format("Verifying database connection on Analysis Server Page.  Starting: Database {0}", txtServerName.TextBoxArea.Text));
                AnalysisServerConfiguration config = new AnalysisServerConfiguration(txtServerName.TextBoxArea.Text,
                    SimWizardContext.Current.InstallManager.ConfigParams.NsUserName,
                    SimWizardContext.Current.InstallManager.ConfigParams.NsPassword);
                // Cleared before each check, so a version from an earlier run never survives a
                // failed or incomplete check.
                SimWizardContext.Current.InstallManager.ITAConfigurationManager.AnalysisServerSQLVersion = string.Empty;

                //Verify the connection to the Analysis Server.
                _isConnectionSuccessful = config.VerifyConnection();

                //Test if this is Next button is clicked.
                if (_isConnectionSuccessful && _isNextButtonClicked)
                {
                    // For a new database, the name must not already exist on the server; for an
                    // existing one, the selected item must still be there.
                    if (rBtnCreateNew.Checked)
                    {
                        //IF this is we are creating a new database make sure it does not exist already.
                        if (config.DatabaseExists(txtCreateNewDatabase.TextBoxArea.Text))
                        {
                            _errorMessage = String.Format(UIStrings.DBAlreadyExistsOnAS,
                                txtCreateNewDatabase.TextBoxArea.Text,
                                txtServerName.TextBoxArea.Text,
                                Environment.NewLine);

                            // Returning early after each failed check keeps the version check and
                            // the ErrorMessage copy below from overwriting _errorMessage.
                            VerifyDatabaseCompleteEvent(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
                            return;
                        }
                    }
                    else if (rBtnUseExisting.Checked)
                    {
                        if (!config.DatabaseExists(cmbExistingDatabase.SelectedItem.Values[0].ToString()))
                        {
                            _errorMessage = String.Format(UIStrings.DatabaseNotfound, cmbExistingDatabase.SelectedItem.Values[0].ToString());
                            VerifyDatabaseCompleteEvent(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
                            return;
                        }
                    }

                    // The stored version is recorded only when it is accepted for the product
                    // version.
                    if (!IsSQLVersionValid(config.AnalysisServerVersion))
                    {
                        _errorMessage = String.Format(UIStrings.SQLUnsupported_for_Below_Platform_7_5, SimSkin.Current.AppServerName);
                        VerifyDatabaseCompleteEvent(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
                        return;
                    }
                    else
                    {
                        SimWizardContext.Current.InstallManager.ITAConfigurationManager.AnalysisServerSQLVersion = config.AnalysisServerVersion;
                    }

                }
                // Used for the Verify button path and for a passed Next path. An empty
                // ErrorMessage from the configuration object is what later counts as success.
                _errorMessage = config.ErrorMessage;
                VerifyDatabaseCompleteEvent(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
                

            }
            catch (Exception e)
            {
                LogActivity.ReportException("Exception:", e);
                // An abort comes from the dialog's cancel handler, which has already re-enabled
                // the buttons, so no completion event is raised for it.
                if (!(e is ThreadAbortException))
                {
                    _errorMessage = e.Message;
                    VerifyDatabaseCompleteEvent(this, new CompleteEventArgs(ManagerTaskState.CompletedSuccess));
                }
            }
            finally
            {
                if (context.HasValue) context.Value.Undo();
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. It re-enables navigation, closes the progress
        /// dialog, derives _isConnectionSuccessful from _errorMessage and shows any error. It then
        /// clears _errorMessage for the next run.
        /// </summary>
        private void AnalysisServerConfigurationView_VerifyDatabaseCompleteEvent(object sender, CompleteEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                btnBack.Enabled = true;
                btnNext.Enabled = true;
                _dlgVerifyDBConnection.ProgressPercentage = 100;
                _dlgVerifyDBConnection.CloseDialog();
                _isConnectionSuccessful = string.IsNullOrEmpty(_errorMessage);

                if (!string.IsNullOrEmpty(_errorMessage))
                {
                    SimApplicationContext.Current.PromptUser(MessageBoxSIM.Create(_errorMessage,SimSkin.Current.AppName,
                        MessageBoxButtons.OK,MessageBoxIcon.Hand), DialogResult.OK);
                }

                _errorMessage = string.Empty;
            }));
        }


        /// <summary>
        /// SQL 2005 is not supported from 7.6 on.
        /// SQL 2012 requires 7.5 or later, SQL 2014 requires 7.6 or later.
        /// </summary>
        /// <param name="sqlVersion">Analysis Server SQL version.</param>
        /// <returns></returns>
        private bool IsSQLVersionValid(string sqlVersion)
        {

            // The product version is looked up for a fixed product id among the components being
            // installed.
            Version productVersion = SimApplicationContext.Current.ProductListingManager.GetProductVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall,
                                         new Guid("95CDA654-89CF-4012-82B5-00C899290082"));
            
            // Only the three listed versions can be rejected. For example, "2012" with product 7.4
            // returns false, "2005" with 7.6.0 returns false, and any other text such as "2008"
            // returns true.
            if (sqlVersion.Equals("2005") && productVersion >= new Version(7, 6, 0))
            {
                return false;
            }
            else if (sqlVersion.Equals("2012") && productVersion < new Version(7, 5, 0))
            {
                return false;
            }
            else if (sqlVersion.Equals("2014") && productVersion < new Version(7, 6, 0))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only during explicit disposal, then lets
            // the base class finish.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer layout. Both radio buttons have AutoCheck off, so the option change is handled
        /// in code. Create New starts checked. All three validation criteria are Manual, so they
        /// run only when code calls Validate. The new-database pattern is left empty here and set
        /// in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalysisServerConfigurationView));
            this.tlpnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.lbl1 = new System.Windows.Forms.Label();
            this.lblServerName = new System.Windows.Forms.Label();
            this.lblDatabaseName = new System.Windows.Forms.Label();
            this.lblDatabaseNameHelpText = new System.Windows.Forms.Label();
            this.txtServerName = new Xceed.Editors.WinTextBox();
            this.txtCreateNewDatabase = new Xceed.Editors.WinTextBox();
            this.cmbExistingDatabase = new Xceed.Editors.WinComboBox();
            this.btnDropDownButton = new Xceed.Editors.WinButton();
            this.lblServerNameHelpText = new System.Windows.Forms.Label();
            this.btnRefreshExistingDatabases = new Xceed.Editors.WinButton();
            this.btnVerifyConnection = new Xceed.Editors.WinButton();
            this.pnlNavigation = new System.Windows.Forms.Panel();
            this.btnCancel = new Xceed.Editors.WinButton();
            this.btnSkip = new Xceed.Editors.WinButton();
            this.btnNext = new Xceed.Editors.WinButton();
            this.btnBack = new Xceed.Editors.WinButton();
            this.fltPnl1 = new System.Windows.Forms.FlowLayoutPanel();
            this.rBtnCreateNew = new System.Windows.Forms.RadioButton();
            this.rBtnUseExisting = new Alvovio.Installation.UI.Controls.WrappingRadioButton();
            this.lblAutogrow = new System.Windows.Forms.Label();
            this.imgAutogrow = new System.Windows.Forms.PictureBox();
            this.vpInputValidator = new Xceed.Validation.ValidationProvider();
            this.recCreateNewDatabase = new Xceed.Validation.RegularExpressionCriterion();
            this.dtcServerName = new Xceed.Validation.DataTypeCriterion();
            this.dtcExistingDatabase = new Xceed.Validation.DataTypeCriterion();
            this.tlpnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtServerName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreateNewDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbExistingDatabase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbExistingDatabase.DropDownControl)).BeginInit();
            this.cmbExistingDatabase.SuspendLayout();
            this.pnlNavigation.SuspendLayout();
            this.fltPnl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgAutogrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.vpInputValidator)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpnlMain
            // 
            resources.ApplyResources(this.tlpnlMain, "tlpnlMain");
            this.tlpnlMain.Controls.Add(this.lbl1, 2, 1);
            this.tlpnlMain.Controls.Add(this.lblServerName, 1, 2);
            this.tlpnlMain.Controls.Add(this.lblDatabaseName, 1, 5);
            this.tlpnlMain.Controls.Add(this.lblDatabaseNameHelpText, 6, 5);
            this.tlpnlMain.Controls.Add(this.txtServerName, 5, 2);
            this.tlpnlMain.Controls.Add(this.txtCreateNewDatabase, 6, 6);
            this.tlpnlMain.Controls.Add(this.cmbExistingDatabase, 6, 7);
            this.tlpnlMain.Controls.Add(this.lblServerNameHelpText, 1, 1);
            this.tlpnlMain.Controls.Add(this.btnRefreshExistingDatabases, 9, 7);
            this.tlpnlMain.Controls.Add(this.btnVerifyConnection, 9, 2);
            this.tlpnlMain.Controls.Add(this.pnlNavigation, 7, 12);
            this.tlpnlMain.Controls.Add(this.fltPnl1, 2, 6);
            this.tlpnlMain.Controls.Add(this.lblAutogrow, 6, 8);
            this.tlpnlMain.Controls.Add(this.imgAutogrow, 4, 8);
            this.tlpnlMain.Name = "tlpnlMain";
            // 
            // lbl1
            // 
            resources.ApplyResources(this.lbl1, "lbl1");
            this.lbl1.Name = "lbl1";
            // 
            // lblServerName
            // 
            resources.ApplyResources(this.lblServerName, "lblServerName");
            this.tlpnlMain.SetColumnSpan(this.lblServerName, 4);
            this.lblServerName.Name = "lblServerName";
            // 
            // lblDatabaseName
            // 
            resources.ApplyResources(this.lblDatabaseName, "lblDatabaseName");
            this.tlpnlMain.SetColumnSpan(this.lblDatabaseName, 5);
            this.lblDatabaseName.Name = "lblDatabaseName";
            // 
            // lblDatabaseNameHelpText
            // 
            resources.ApplyResources(this.lblDatabaseNameHelpText, "lblDatabaseNameHelpText");
            this.tlpnlMain.SetColumnSpan(this.lblDatabaseNameHelpText, 3);
            this.lblDatabaseNameHelpText.Name = "lblDatabaseNameHelpText";
            // 
            // txtServerName
            // 
            this.txtServerName.BorderStyle = Xceed.Editors.EnhancedBorderStyle.Solid;
            this.tlpnlMain.SetColumnSpan(this.txtServerName, 3);
            this.txtServerName.Controls.Add(this.txtServerName.TextBoxArea);
            this.txtServerName.DropDownButton = null;
            resources.ApplyResources(this.txtServerName, "txtServerName");
            this.txtServerName.Name = "txtServerName";
            this.txtServerName.TabStop = true;
            // 
            // txtCreateNewDatabase
            // 
            this.txtCreateNewDatabase.BorderStyle = Xceed.Editors.EnhancedBorderStyle.Solid;
            this.tlpnlMain.SetColumnSpan(this.txtCreateNewDatabase, 2);
            this.txtCreateNewDatabase.Controls.Add(this.txtCreateNewDatabase.TextBoxArea);
            this.txtCreateNewDatabase.DropDownButton = null;
            resources.ApplyResources(this.txtCreateNewDatabase, "txtCreateNewDatabase");
            this.txtCreateNewDatabase.Name = "txtCreateNewDatabase";
            this.txtCreateNewDatabase.TabStop = true;
            // 
            // cmbExistingDatabase
            // 
            this.cmbExistingDatabase.AllowFreeText = false;
            this.cmbExistingDatabase.BorderStyle = Xceed.Editors.EnhancedBorderStyle.Solid;
            this.tlpnlMain.SetColumnSpan(this.cmbExistingDatabase, 2);
            this.cmbExistingDatabase.Controls.Add(this.cmbExistingDatabase.TextBoxArea);
            this.cmbExistingDatabase.Controls.Add(this.btnDropDownButton);
            this.cmbExistingDatabase.DropDownButton = this.btnDropDownButton;
            this.cmbExistingDatabase.DropDownControl.TabIndex = ((int)(resources.GetObject("cmbExistingDatabase.DropDownControl.TabIndex")));
            resources.ApplyResources(this.cmbExistingDatabase, "cmbExistingDatabase");
            this.cmbExistingDatabase.Name = "cmbExistingDatabase";
            this.cmbExistingDatabase.TabStop = true;
            this.cmbExistingDatabase.Enter += new System.EventHandler(this.EnterFocus);
            this.cmbExistingDatabase.Leave += new System.EventHandler(this.LeaveFocus);
            // 
            // btnDropDownButton
            // 
            this.btnDropDownButton.BackColor = System.Drawing.SystemColors.Control;
            this.btnDropDownButton.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.Combo, Xceed.Editors.ButtonImageType.ScrollDown);
            this.btnDropDownButton.CanSelect = false;
            this.btnDropDownButton.CausesValidation = false;
            resources.ApplyResources(this.btnDropDownButton, "btnDropDownButton");
            this.btnDropDownButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnDropDownButton.Name = "btnDropDownButton";
            // 
            // lblServerNameHelpText
            // 
            resources.ApplyResources(this.lblServerNameHelpText, "lblServerNameHelpText");
            this.tlpnlMain.SetColumnSpan(this.lblServerNameHelpText, 9);
            this.lblServerNameHelpText.Name = "lblServerNameHelpText";
            this.lblServerNameHelpText.Click += new System.EventHandler(this.lblServerNameHelpText_Click);
            // 
            // btnRefreshExistingDatabases
            // 
            this.btnRefreshExistingDatabases.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.btnRefreshExistingDatabases, "btnRefreshExistingDatabases");
            this.btnRefreshExistingDatabases.Name = "btnRefreshExistingDatabases";
            this.btnRefreshExistingDatabases.Click += new System.EventHandler(this.btnRefreshExistingDatabases_Click);
            // 
            // btnVerifyConnection
            // 
            this.btnVerifyConnection.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.btnVerifyConnection, "btnVerifyConnection");
            this.btnVerifyConnection.Name = "btnVerifyConnection";
            this.btnVerifyConnection.UIStyle = Xceed.UI.UIStyle.WindowsClassic;
            this.btnVerifyConnection.Click += new System.EventHandler(this.btnVerifyConnection_Click);
            // 
            // pnlNavigation
            // 
            this.tlpnlMain.SetColumnSpan(this.pnlNavigation, 3);
            this.pnlNavigation.Controls.Add(this.btnCancel);
            this.pnlNavigation.Controls.Add(this.btnSkip);
            this.pnlNavigation.Controls.Add(this.btnNext);
            this.pnlNavigation.Controls.Add(this.btnBack);
            resources.ApplyResources(this.pnlNavigation, "pnlNavigation");
            this.pnlNavigation.Name = "pnlNavigation";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSkip
            // 
            resources.ApplyResources(this.btnSkip, "btnSkip");
            this.btnSkip.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Click += new System.EventHandler(this.btnSkip_Click);
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnNext.Name = "btnNext";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnBack
            // 
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnBack.Name = "btnBack";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // fltPnl1
            // 
            this.tlpnlMain.SetColumnSpan(this.fltPnl1, 3);
            this.fltPnl1.Controls.Add(this.rBtnCreateNew);
            this.fltPnl1.Controls.Add(this.rBtnUseExisting);
            resources.ApplyResources(this.fltPnl1, "fltPnl1");
            this.fltPnl1.Name = "fltPnl1";
            this.tlpnlMain.SetRowSpan(this.fltPnl1, 3);
            // 
            // rBtnCreateNew
            // 
            this.rBtnCreateNew.AutoCheck = false;
            resources.ApplyResources(this.rBtnCreateNew, "rBtnCreateNew");
            this.rBtnCreateNew.Checked = true;
            this.rBtnCreateNew.Name = "rBtnCreateNew";
            this.rBtnCreateNew.TabStop = true;
            this.rBtnCreateNew.UseVisualStyleBackColor = true;
            // 
            // rBtnUseExisting
            // 
            this.rBtnUseExisting.AutoCheck = false;
            resources.ApplyResources(this.rBtnUseExisting, "rBtnUseExisting");
            this.rBtnUseExisting.Name = "rBtnUseExisting";
            this.rBtnUseExisting.TabStop = true;
            this.rBtnUseExisting.UseVisualStyleBackColor = true;
            // 
            // lblAutogrow
            // 
            this.tlpnlMain.SetColumnSpan(this.lblAutogrow, 3);
            resources.ApplyResources(this.lblAutogrow, "lblAutogrow");
            this.lblAutogrow.Name = "lblAutogrow";
            // 
            // imgAutogrow
            // 
            resources.ApplyResources(this.imgAutogrow, "imgAutogrow");
            this.imgAutogrow.Name = "imgAutogrow";
            this.imgAutogrow.TabStop = false;
            // 
            // vpInputValidator
            // 
            this.vpInputValidator.Icon = ((System.Drawing.Icon)(resources.GetObject("vpInputValidator.Icon")));
            // 
            // recCreateNewDatabase
            // 
            this.recCreateNewDatabase.CaseSensitive = false;
            this.recCreateNewDatabase.CriterionName = "txtCreateNewDatabase Criterion";
            this.recCreateNewDatabase.RegularExpression = "";
            this.recCreateNewDatabase.RequiredField = true;
            this.recCreateNewDatabase.Trim = true;
            this.recCreateNewDatabase.ValidationLevel = Xceed.Validation.ValidationLevel.Manual;
            // 
            // dtcServerName
            // 
            this.dtcServerName.CaseSensitive = false;
            this.dtcServerName.CriterionName = "cmbServerName Criterion";
            this.dtcServerName.DataType = Xceed.Validation.ValidationDataType.String;
            this.dtcServerName.RequiredField = true;
            this.dtcServerName.Trim = true;
            this.dtcServerName.ValidationLevel = Xceed.Validation.ValidationLevel.Manual;
            // 
            // dtcExistingDatabase
            // 
            this.dtcExistingDatabase.CaseSensitive = false;
            this.dtcExistingDatabase.CriterionName = "cmbExistingDatabase Criterion";
            this.dtcExistingDatabase.DataType = Xceed.Validation.ValidationDataType.String;
            this.dtcExistingDatabase.RequiredField = false;
            this.dtcExistingDatabase.Trim = true;
            this.dtcExistingDatabase.ValidationLevel = Xceed.Validation.ValidationLevel.Manual;
            // 
            // AnalysisServerConfigurationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tlpnlMain);
            this.Name = "AnalysisServerConfigurationView";
            this.tlpnlMain.ResumeLayout(false);
            this.tlpnlMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtServerName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreateNewDatabase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbExistingDatabase.DropDownControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbExistingDatabase)).EndInit();
            this.cmbExistingDatabase.ResumeLayout(false);
            this.pnlNavigation.ResumeLayout(false);
            this.fltPnl1.ResumeLayout(false);
            this.fltPnl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgAutogrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.vpInputValidator)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
