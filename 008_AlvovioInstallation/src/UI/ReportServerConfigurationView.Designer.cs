namespace Alvovio.Installation.UI
{
    /// <summary>
    /// ReportServerConfigurationView - UI\code separation.
    /// </summary>
    public partial class ReportServerConfigurationView
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        // ReSharper disable FunctionComplexityOverflow
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportServerConfigurationView));
            this.tbltPnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.lblReportServer = new System.Windows.Forms.Label();
            this.lblAuthenticationType = new System.Windows.Forms.Label();
            this.txtUserName = new Xceed.Editors.WinTextBox();
            this.txtPassword = new Xceed.Editors.WinTextBox();
            this.btnVerifyConnection = new Xceed.Editors.WinButton();
            this.pnlNavigation = new System.Windows.Forms.Panel();
            this.btnCancel = new Xceed.Editors.WinButton();
            this.btnNext = new Xceed.Editors.WinButton();
            this.btnBack = new Xceed.Editors.WinButton();
            this.txtServerURL = new Xceed.Editors.WinTextBox();
            this.lblReportFolderName = new System.Windows.Forms.Label();
            this.pnlAuthenticationType = new System.Windows.Forms.Panel();
            this.rBtnStoredCredentials = new Alvovio.Installation.UI.Controls.WrappingRadioButton();
            this.rBtnWindowsIntegratedAuth = new System.Windows.Forms.RadioButton();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblOptionalConfiguration = new System.Windows.Forms.Label();
            this.lblLocalizeReportParameters = new System.Windows.Forms.Label();
            this.pnlLocalizeReportParameters = new System.Windows.Forms.Panel();
            this.rBtnLocalizeParamNo = new System.Windows.Forms.RadioButton();
            this.rBtnLocalizeParamYes = new System.Windows.Forms.RadioButton();
            this.txtCreateNewReportFolder = new Xceed.Editors.WinTextBox();
            this.pnlReportFolderName = new System.Windows.Forms.Panel();
            this.rBtnUseExistingFolder = new System.Windows.Forms.RadioButton();
            this.rBtnCreateNewFolder = new System.Windows.Forms.RadioButton();
            this.lblServerURLNote = new System.Windows.Forms.Label();
            this.cmbExistingReportingFolder = new Xceed.Editors.WinComboBox();
            this.btnDropDown = new Xceed.Editors.WinButton();
            this.vpInputValidator = new Xceed.Validation.ValidationProvider();
            this.dtcReportServerURL = new Xceed.Validation.DataTypeCriterion();
            this.recCreateNewReportFolder = new Xceed.Validation.RegularExpressionCriterion();
            this.dtcUserName = new Xceed.Validation.DataTypeCriterion();
            this.dtcCriterionPassword = new Xceed.Validation.DataTypeCriterion();
            this.dtcExistingFolderName = new Xceed.Validation.DataTypeCriterion();
            this.tbltPnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword)).BeginInit();
            this.pnlNavigation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtServerURL)).BeginInit();
            this.pnlAuthenticationType.SuspendLayout();
            this.pnlLocalizeReportParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreateNewReportFolder)).BeginInit();
            this.pnlReportFolderName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbExistingReportingFolder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbExistingReportingFolder.DropDownControl)).BeginInit();
            this.cmbExistingReportingFolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vpInputValidator)).BeginInit();
            this.SuspendLayout();
            //
            // tbltPnlMain
            //
            resources.ApplyResources(this.tbltPnlMain, "tbltPnlMain");
            this.tbltPnlMain.Controls.Add(this.lblReportServer, 1, 3);
            this.tbltPnlMain.Controls.Add(this.lblAuthenticationType, 1, 9);
            this.tbltPnlMain.Controls.Add(this.txtUserName, 7, 12);
            this.tbltPnlMain.Controls.Add(this.txtPassword, 7, 13);
            this.tbltPnlMain.Controls.Add(this.btnVerifyConnection, 9, 3);
            this.tbltPnlMain.Controls.Add(this.pnlNavigation, 7, 19);
            this.tbltPnlMain.Controls.Add(this.txtServerURL, 7, 3);
            this.tbltPnlMain.Controls.Add(this.lblReportFolderName, 1, 5);
            this.tbltPnlMain.Controls.Add(this.pnlAuthenticationType, 2, 10);
            this.tbltPnlMain.Controls.Add(this.lblPassword, 4, 13);
            this.tbltPnlMain.Controls.Add(this.lblUserName, 4, 12);
            this.tbltPnlMain.Controls.Add(this.lblOptionalConfiguration, 1, 14);
            this.tbltPnlMain.Controls.Add(this.lblLocalizeReportParameters, 3, 15);
            this.tbltPnlMain.Controls.Add(this.pnlLocalizeReportParameters, 4, 16);
            this.tbltPnlMain.Controls.Add(this.txtCreateNewReportFolder, 7, 6);
            this.tbltPnlMain.Controls.Add(this.pnlReportFolderName, 2, 6);
            this.tbltPnlMain.Controls.Add(this.lblServerURLNote, 1, 1);
            this.tbltPnlMain.Controls.Add(this.cmbExistingReportingFolder, 7, 7);
            this.tbltPnlMain.Name = "tbltPnlMain";
            //
            // lblReportServer
            //
            resources.ApplyResources(this.lblReportServer, "lblReportServer");
            this.tbltPnlMain.SetColumnSpan(this.lblReportServer, 5);
            this.lblReportServer.Name = "lblReportServer";
            //
            // lblAuthenticationType
            //
            resources.ApplyResources(this.lblAuthenticationType, "lblAuthenticationType");
            this.tbltPnlMain.SetColumnSpan(this.lblAuthenticationType, 5);
            this.lblAuthenticationType.Name = "lblAuthenticationType";
            //
            // txtUserName
            //
            this.txtUserName.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.txtUserName.Controls.Add(this.txtUserName.TextBoxArea);
            this.txtUserName.DropDownButton = null;
            resources.ApplyResources(this.txtUserName, "txtUserName");
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.TabStop = true;
            //
            // txtPassword
            //
            this.txtPassword.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.txtPassword.Controls.Add(this.txtPassword.TextBoxArea);
            this.txtPassword.DropDownButton = null;
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.TabStop = true;
            //
            // btnVerifyConnection
            //
            this.btnVerifyConnection.BackColor = System.Drawing.SystemColors.ButtonFace;
            resources.ApplyResources(this.btnVerifyConnection, "btnVerifyConnection");
            this.btnVerifyConnection.Name = "btnVerifyConnection";
            this.btnVerifyConnection.UIStyle = default(Xceed.UI.UIStyle);
            //
            // pnlNavigation
            //
            this.tbltPnlMain.SetColumnSpan(this.pnlNavigation, 3);
            this.pnlNavigation.Controls.Add(this.btnCancel);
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
            //
            // btnNext
            //
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnNext.Name = "btnNext";
            //
            // btnBack
            //
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnBack.Name = "btnBack";
            //
            // txtServerURL
            //
            this.txtServerURL.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.txtServerURL.Controls.Add(this.txtServerURL.TextBoxArea);
            this.txtServerURL.DropDownButton = null;
            resources.ApplyResources(this.txtServerURL, "txtServerURL");
            this.txtServerURL.Name = "txtServerURL";
            this.txtServerURL.TabStop = true;
            //
            // lblReportFolderName
            //
            resources.ApplyResources(this.lblReportFolderName, "lblReportFolderName");
            this.tbltPnlMain.SetColumnSpan(this.lblReportFolderName, 4);
            this.lblReportFolderName.Name = "lblReportFolderName";
            //
            // pnlAuthenticationType
            //
            this.tbltPnlMain.SetColumnSpan(this.pnlAuthenticationType, 7);
            this.pnlAuthenticationType.Controls.Add(this.rBtnStoredCredentials);
            this.pnlAuthenticationType.Controls.Add(this.rBtnWindowsIntegratedAuth);
            resources.ApplyResources(this.pnlAuthenticationType, "pnlAuthenticationType");
            this.pnlAuthenticationType.Name = "pnlAuthenticationType";
            this.tbltPnlMain.SetRowSpan(this.pnlAuthenticationType, 2);
            //
            // rBtnStoredCredentials
            //
            resources.ApplyResources(this.rBtnStoredCredentials, "rBtnStoredCredentials");
            this.rBtnStoredCredentials.Name = "rBtnStoredCredentials";
            this.rBtnStoredCredentials.UseVisualStyleBackColor = true;
            //
            // rBtnWindowsIntegratedAuth
            //
            resources.ApplyResources(this.rBtnWindowsIntegratedAuth, "rBtnWindowsIntegratedAuth");
            this.rBtnWindowsIntegratedAuth.Checked = true;
            this.rBtnWindowsIntegratedAuth.Name = "rBtnWindowsIntegratedAuth";
            this.rBtnWindowsIntegratedAuth.TabStop = true;
            this.rBtnWindowsIntegratedAuth.UseVisualStyleBackColor = true;
            //
            // lblPassword
            //
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.tbltPnlMain.SetColumnSpan(this.lblPassword, 3);
            this.lblPassword.Name = "lblPassword";
            //
            // lblUserName
            //
            resources.ApplyResources(this.lblUserName, "lblUserName");
            this.tbltPnlMain.SetColumnSpan(this.lblUserName, 3);
            this.lblUserName.Name = "lblUserName";
            //
            // lblOptionalConfiguration
            //
            resources.ApplyResources(this.lblOptionalConfiguration, "lblOptionalConfiguration");
            this.tbltPnlMain.SetColumnSpan(this.lblOptionalConfiguration, 4);
            this.lblOptionalConfiguration.Name = "lblOptionalConfiguration";
            //
            // lblLocalizeReportParameters
            //
            resources.ApplyResources(this.lblLocalizeReportParameters, "lblLocalizeReportParameters");
            this.tbltPnlMain.SetColumnSpan(this.lblLocalizeReportParameters, 5);
            this.lblLocalizeReportParameters.Name = "lblLocalizeReportParameters";
            //
            // pnlLocalizeReportParameters
            //
            this.tbltPnlMain.SetColumnSpan(this.pnlLocalizeReportParameters, 2);
            this.pnlLocalizeReportParameters.Controls.Add(this.rBtnLocalizeParamNo);
            this.pnlLocalizeReportParameters.Controls.Add(this.rBtnLocalizeParamYes);
            resources.ApplyResources(this.pnlLocalizeReportParameters, "pnlLocalizeReportParameters");
            this.pnlLocalizeReportParameters.Name = "pnlLocalizeReportParameters";
            this.tbltPnlMain.SetRowSpan(this.pnlLocalizeReportParameters, 2);
            //
            // rBtnLocalizeParamNo
            //
            resources.ApplyResources(this.rBtnLocalizeParamNo, "rBtnLocalizeParamNo");
            this.rBtnLocalizeParamNo.Checked = true;
            this.rBtnLocalizeParamNo.Name = "rBtnLocalizeParamNo";
            this.rBtnLocalizeParamNo.TabStop = true;
            this.rBtnLocalizeParamNo.UseVisualStyleBackColor = true;
            //
            // rBtnLocalizeParamYes
            //
            resources.ApplyResources(this.rBtnLocalizeParamYes, "rBtnLocalizeParamYes");
            this.rBtnLocalizeParamYes.Name = "rBtnLocalizeParamYes";
            this.rBtnLocalizeParamYes.UseVisualStyleBackColor = true;
            //
            // txtCreateNewReportFolder
            //
            this.txtCreateNewReportFolder.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.txtCreateNewReportFolder.Controls.Add(this.txtCreateNewReportFolder.TextBoxArea);
            this.txtCreateNewReportFolder.DropDownButton = null;
            resources.ApplyResources(this.txtCreateNewReportFolder, "txtCreateNewReportFolder");
            this.txtCreateNewReportFolder.Name = "txtCreateNewReportFolder";
            this.txtCreateNewReportFolder.TabStop = true;
            //
            // pnlReportFolderName
            //
            this.tbltPnlMain.SetColumnSpan(this.pnlReportFolderName, 5);
            this.pnlReportFolderName.Controls.Add(this.rBtnUseExistingFolder);
            this.pnlReportFolderName.Controls.Add(this.rBtnCreateNewFolder);
            resources.ApplyResources(this.pnlReportFolderName, "pnlReportFolderName");
            this.pnlReportFolderName.Name = "pnlReportFolderName";
            this.tbltPnlMain.SetRowSpan(this.pnlReportFolderName, 2);
            //
            // rBtnUseExistingFolder
            //
            resources.ApplyResources(this.rBtnUseExistingFolder, "rBtnUseExistingFolder");
            this.rBtnUseExistingFolder.Checked = true;
            this.rBtnUseExistingFolder.Name = "rBtnUseExistingFolder";
            this.rBtnUseExistingFolder.TabStop = true;
            this.rBtnUseExistingFolder.UseVisualStyleBackColor = true;
            //
            // rBtnCreateNewFolder
            //
            resources.ApplyResources(this.rBtnCreateNewFolder, "rBtnCreateNewFolder");
            this.rBtnCreateNewFolder.Name = "rBtnCreateNewFolder";
            this.rBtnCreateNewFolder.UseVisualStyleBackColor = true;
            //
            // lblServerURLNote
            //
            resources.ApplyResources(this.lblServerURLNote, "lblServerURLNote");
            this.tbltPnlMain.SetColumnSpan(this.lblServerURLNote, 9);
            this.lblServerURLNote.Name = "lblServerURLNote";
            this.tbltPnlMain.SetRowSpan(this.lblServerURLNote, 2);
            //
            // cmbExistingReportingFolder
            //
            this.cmbExistingReportingFolder.AllowFreeText = false;
            this.cmbExistingReportingFolder.BorderStyle = Xceed.Editors.EnhancedBorderStyle.FixedSingle;
            this.cmbExistingReportingFolder.Controls.Add(this.cmbExistingReportingFolder.TextBoxArea);
            this.cmbExistingReportingFolder.Controls.Add(this.btnDropDown);
            this.cmbExistingReportingFolder.DropDownButton = this.btnDropDown;
            this.cmbExistingReportingFolder.DropDownControl.TabIndex = ((int)(resources.GetObject("cmbExistingReportingFolder.DropDownControl.TabIndex")));
            resources.ApplyResources(this.cmbExistingReportingFolder, "cmbExistingReportingFolder");
            this.cmbExistingReportingFolder.Name = "cmbExistingReportingFolder";
            this.cmbExistingReportingFolder.Enter += new System.EventHandler(this.EnterFocus);
            this.cmbExistingReportingFolder.Leave += new System.EventHandler(this.LeaveFocus);
            //
            // btnDropDown
            //
            this.btnDropDown.BackColor = System.Drawing.SystemColors.Control;
            this.btnDropDown.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.VectorialMedium, Xceed.Editors.ButtonImageType.ComboBoxDropDown);
            this.btnDropDown.CanSelect = false;
            this.btnDropDown.CausesValidation = false;
            resources.ApplyResources(this.btnDropDown, "btnDropDown");
            this.btnDropDown.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnDropDown.Name = "btnDropDown";
            //
            // vpInputValidator
            //
            this.vpInputValidator.Icon = ((System.Drawing.Icon)(resources.GetObject("vpInputValidator.Icon")));
            //
            // dtcReportServerURL
            //
            this.dtcReportServerURL.CaseSensitive = false;
            this.dtcReportServerURL.CriterionName = "dtcReportServerURL";
            this.dtcReportServerURL.DataType = Xceed.Validation.ValidationDataType.String;
            this.dtcReportServerURL.RequiredField = true;
            this.dtcReportServerURL.Trim = true;
            this.dtcReportServerURL.ValidationLevel = Xceed.Validation.ValidationLevel.Control;
            //
            // recCreateNewReportFolder
            //
            this.recCreateNewReportFolder.CaseSensitive = false;
            this.recCreateNewReportFolder.CriterionName = "recCreateNewReportFolder";
            this.recCreateNewReportFolder.RegularExpression = "";
            this.recCreateNewReportFolder.RequiredField = true;
            this.recCreateNewReportFolder.Trim = true;
            this.recCreateNewReportFolder.ValidationLevel = Xceed.Validation.ValidationLevel.Control;
            //
            // dtcUserName
            //
            this.dtcUserName.CaseSensitive = false;
            this.dtcUserName.CriterionName = "dtcUserName";
            this.dtcUserName.DataType = Xceed.Validation.ValidationDataType.String;
            this.dtcUserName.RequiredField = true;
            this.dtcUserName.Trim = true;
            this.dtcUserName.ValidationLevel = Xceed.Validation.ValidationLevel.Control;
            //
            // dtcCriterionPassword
            //
            this.dtcCriterionPassword.CaseSensitive = false;
            this.dtcCriterionPassword.CriterionName = "dtcCriterionPassword";
            this.dtcCriterionPassword.DataType = Xceed.Validation.ValidationDataType.String;
            this.dtcCriterionPassword.RequiredField = true;
            this.dtcCriterionPassword.Trim = true;
            this.dtcCriterionPassword.ValidationLevel = Xceed.Validation.ValidationLevel.Control;
            //
            // dtcExistingFolderName
            //
            this.dtcExistingFolderName.CaseSensitive = false;
            this.dtcExistingFolderName.CriterionName = "dtcExistingFolderName";
            this.dtcExistingFolderName.DataType = Xceed.Validation.ValidationDataType.String;
            this.dtcExistingFolderName.RequiredField = false;
            this.dtcExistingFolderName.Trim = true;
            this.dtcExistingFolderName.ValidationLevel = Xceed.Validation.ValidationLevel.Control;
            //
            // ReportServerConfigurationView
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbltPnlMain);
            this.Name = "ReportServerConfigurationView";
            this.tbltPnlMain.ResumeLayout(false);
            this.tbltPnlMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtUserName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPassword)).EndInit();
            this.pnlNavigation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtServerURL)).EndInit();
            this.pnlAuthenticationType.ResumeLayout(false);
            this.pnlAuthenticationType.PerformLayout();
            this.pnlLocalizeReportParameters.ResumeLayout(false);
            this.pnlLocalizeReportParameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreateNewReportFolder)).EndInit();
            this.pnlReportFolderName.ResumeLayout(false);
            this.pnlReportFolderName.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbExistingReportingFolder.DropDownControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbExistingReportingFolder)).EndInit();
            this.cmbExistingReportingFolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vpInputValidator)).EndInit();
            this.ResumeLayout(false);
        }
        // ReSharper restore FunctionComplexityOverflow

        #endregion Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tbltPnlMain;
        private Xceed.Editors.WinButton btnBack;
        private Xceed.Editors.WinButton btnNext;
        private Xceed.Editors.WinButton btnCancel;
        private System.Windows.Forms.RadioButton rBtnUseExistingFolder;
        private System.Windows.Forms.RadioButton rBtnCreateNewFolder;
        private Xceed.Editors.WinTextBox txtUserName;
        private System.Windows.Forms.Label lblReportFolderName;
        private System.Windows.Forms.Label lblPassword;
        private Xceed.Editors.WinTextBox txtPassword;
        private System.Windows.Forms.Label lblAuthenticationType;
        private System.Windows.Forms.Panel pnlReportFolderName;
        private System.Windows.Forms.Panel pnlNavigation;
        private Xceed.Editors.WinButton btnVerifyConnection;
        private Xceed.Editors.WinTextBox txtServerURL;
        private System.Windows.Forms.Panel pnlAuthenticationType;
        private Alvovio.Installation.UI.Controls.WrappingRadioButton rBtnStoredCredentials;
        private System.Windows.Forms.RadioButton rBtnWindowsIntegratedAuth;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblOptionalConfiguration;
        private System.Windows.Forms.Label lblLocalizeReportParameters;
        private System.Windows.Forms.Panel pnlLocalizeReportParameters;
        private System.Windows.Forms.RadioButton rBtnLocalizeParamNo;
        private System.Windows.Forms.RadioButton rBtnLocalizeParamYes;
        private Xceed.Editors.WinTextBox txtCreateNewReportFolder;
        private System.Windows.Forms.Label lblServerURLNote;
        private Xceed.Editors.WinComboBox cmbExistingReportingFolder;
        private Xceed.Editors.WinButton btnDropDown;
        private Xceed.Validation.ValidationProvider vpInputValidator;
        private Xceed.Validation.DataTypeCriterion dtcReportServerURL;
        private Xceed.Validation.RegularExpressionCriterion recCreateNewReportFolder;
        private Xceed.Validation.DataTypeCriterion dtcUserName;
        private Xceed.Validation.DataTypeCriterion dtcCriterionPassword;
        private Xceed.Validation.DataTypeCriterion dtcExistingFolderName;
        private System.Windows.Forms.Label lblReportServer;
    }
}
