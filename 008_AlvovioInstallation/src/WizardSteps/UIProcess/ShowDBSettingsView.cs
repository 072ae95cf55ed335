/*
 * Decides whether to show the database settings page and in which mode, then either switches the
 * form to it or lets the manager move on. In repair mode, the first visit checks the current
 * settings behind a busy dialog. The outcome is stored in RepairParameters, so later visits reuse
 * it without checking again. Because the step is async void, its caller gets control back as soon
 * as the detection first awaits.
 */
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;
using Alvovio.Installation.WPF.View.DBSettingsView;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.Logging;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF;
using System;
using System.Threading.Tasks;


namespace Alvovio.Installation.WizardSteps.UIProcess
{
    [WizardStepAttribute()]
internal class ShowDBSettingsView : WizardUIStep
	{
        private WpfDBSettingsView view;

		protected override async void ExecuteUIStep(WizardStepEventArgs e)
		{
			// None means the page does not apply; any other value is the mode the page is shown
			// in.
			DBSettingsViewModelType mode = await DetectPageMode();
			
			// selectively show appropriate page
			if (mode != DBSettingsViewModelType.None)
			{
				string s = string.Format(UIStrings.Specify_SQL_Server, SimSkin.Current.AppServerName);

				// WPF version
				if (view == null)
				{
					// The view is built only once, so the mode and text passed here come from the
					// first visit that shows the page; later visits reuse it unchanged.
					view = new WpfDBSettingsView(mode, s, UIStrings.Database_Configuration);
					view.WizardNavigate    += Manager.Navigate;
				}	
				Form.SwitchView(view);
			}
			else
			{
				Manager.Navigate(this,e);
			}
		}

        /// <summary>
        /// Detect if this page applies in the current mode.
        /// </summary>
        private async Task<DBSettingsViewModelType> DetectPageMode()
		{
            // Determine mode
            DBSettingsViewModelType mode = DBSettingsViewModelType.Install;

            // if database validation has failed there is no point navigating backwards so switch off database settings page and validate as normal
            if (SimWizardContext.Current.WizardStatus == WizardStatus.Error)
            {
                return DBSettingsViewModelType.None;
            }

			if (Manager.CurrentWizardMode == WizardMode.RepairITMS)
			{
				// Repair modes other than kInvalid and kReconfigure never show this page.
				if ((SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode != InstallClasses.RepairSelectionMode.kInvalid) &&
					(SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode != InstallClasses.RepairSelectionMode.kReconfigure))
				{
					// No kSQLAuthentication, kKeyBackupOnly or kBackupRecovery repair involving databases - only one path supported.
                    return DBSettingsViewModelType.None;
				}

				mode = DBSettingsViewModelType.Repair;

                // kNotVisited means no decision is stored yet; once it becomes kSupressed or
                // kVisited, the return below decides without verifying again.
                if (SimWizardContext.Current.InstallManager.RepairParameters.DatabasePageVisibilityMode == InstallClasses.DatabasePageMode.kNotVisited)
                {
                    // This page gets visited in the background before the water mark is displayed, so we can hide it if the current settings are good.
                    DBSettingsManager manager = new DBSettingsManager();
                    manager.Initialize(mode);
                    // Starts at kFailed, so if no result is assigned the page is shown.
                    DBSettingsManager.DBSettingsManagerErrors validationResult = DBSettingsManager.DBSettingsManagerErrors.kFailed ;

                    using (BusyDialog bd = BusyDialog.Get(UIStrings.Verifying_DB_Connection, BusyDialogType.Default))
                    {
                        await bd.Execute(() =>
                        {
                            try
                            {
                                validationResult = manager.VerifyCurrentSettings(DBSettingsViewModel.ShowErrorMessage);

                            }
                            catch (OperationCanceledException)
                            {
                                LogActivity.ReportVerbose("Verification was cancelled by user.");
                                // A cancelled check counts as failed, so the page is shown.
                                validationResult = DBSettingsManager.DBSettingsManagerErrors.kFailed;
                            }
                        }, null, BusyDialogType.WithCancelButton);
                    }

                    bool reasonFound = (validationResult != DBSettingsManager.DBSettingsManagerErrors.kNoErrors);

                    // Example: kNoErrors stores kSupressed and returns None, so the page is
                    // skipped now and on later visits; any other result stores kVisited and
                    // returns Repair.
                    SimWizardContext.Current.InstallManager.RepairParameters.DatabasePageVisibilityMode = (reasonFound == false) ? InstallClasses.DatabasePageMode.kSupressed : InstallClasses.DatabasePageMode.kVisited;
                    return reasonFound ?  mode  : DBSettingsViewModelType.None;
                }
                return SimWizardContext.Current.InstallManager.RepairParameters.DatabasePageVisibilityMode == InstallClasses.DatabasePageMode.kSupressed ? DBSettingsViewModelType.None : mode;
			}

			if (Manager.CurrentWizardMode == WizardMode.ReconfigureDatabase)
			{
                // When reconfiguring the database, only kSettingsConfig hides the page; any other
                // selected mode shows it in Repair mode.
                mode = SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == InstallClasses.NSSettingsConfigurationMode.kSettingsConfig ? DBSettingsViewModelType.None : DBSettingsViewModelType.Repair;
			}

			// Every other wizard mode shows the page in Install mode.
			return mode;
		}
	}
}
