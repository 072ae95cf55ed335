using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.WizardSteps;
using Alvovio.Installation.WPF.View.BackupSelectionView;
using Alvovio.Installation.Model;
using Alvovio.Installation.ViewModel;
using System.Linq;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    /// <summary>
    /// This is the first step of the Table Backup repair scheme. The user is given a choice as to whether
    /// they want to backup their tables or not.
    /// </summary>
    [WizardStepAttribute()]
    internal class ShowBackupSelectionView : WizardUIStep
    {
        private WpfBackupSelectionView _view;

        /// <summary>
        /// The view is built once and reused, so going back to this page keeps the same instance
        /// and only its title and help text are refreshed.
        /// </summary>
        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            BackupSelectionViewModelType mode;
            if (DetectPageRequired(out mode))
            {
                BackupSelectionViewModel.BackupViewBranding branding =
                    BackupSelectionViewModel.GetCurrentBranding(mode);

                if (_view == null)
                {
                    _view = new WpfBackupSelectionView(mode, branding.HelpText, branding.PageTitle);
                    // Subscribed only when the view is created, so a return visit does not add a
                    // second Navigate handler.
                    _view.WizardNavigate += Manager.Navigate;
                }
                else
                {
                    _view.PageTitle = branding.PageTitle;
                    _view.HelpText = branding.HelpText;
                }

                Form.SwitchView(_view);
            }
            else
            {
                // Skipping the page passes the same arguments on, so the wizard moves past this
                // step as if the user had pressed Next.
                Manager.Navigate(this, e);
            }
        }

        /// <summary>
        /// Detect if this page applies in the current mode.
        /// </summary>
        private bool DetectPageRequired(out BackupSelectionViewModelType mode)
        {
            // if database validation has failed there is no point navigating backwards so switch off backup/restore page and continue as normal
            if (SimWizardContext.Current.WizardStatus == WizardStatus.Error)
            {
                // An out parameter must be assigned before returning; the value is ignored because
                // the result is false.
                mode = BackupSelectionViewModelType.kBackupOnly;    // Something has to be returned
                return false;
            }

            mode = BackupSelectionViewModelType.kBackupOnly;    // Default.  Restore page set later if required.

            if (Manager.CurrentWizardMode == WizardMode.RepairITMS)
            {
                // Invalid and Reconfigure repairs offer a restore only when all three database
                // checks below pass; any one failing skips the page.
                if ((SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == InstallClasses.RepairSelectionMode.kInvalid) ||
                    (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == InstallClasses.RepairSelectionMode.kReconfigure))
                {
                    // We will only get here if a problem for which MSI Repair is recommended has been detected but in this case we
                    // want to check of the problem relates to the database before defaulting silently back to MSI only repair.
                    if (!SimWizardContext.Current.InstallManager.RepairParameters.KMSRelatedDatabaseSettingsChanged)
                    {
                        //Backup is not required. 
                        return false;
                    }
                    if (!SimWizardContext.Current.InstallManager.ConfigParams.NewSQLOrDatabaseCreation(SimWizardContext.Current.InstallManager.PreserverdConfigParams))
                    {
                        //Backup is not required. 
                        return false;
                    }
                    if (!SimWizardContext.Current.InstallManager.ConfigParams.UseExisting)
                    {
                        //Backup is not required. 
                        return false;
                    }

                    //This is the first opportunity we have had to backup the data.
                    mode = BackupSelectionViewModelType.kRestoreOnly | BackupSelectionViewModelType.kRestoreOnNext;
                }
                else if ((SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == InstallClasses.RepairSelectionMode.kBackupRecovery))
                {
                    // Backup recovery combines backup, in-place restore and close-on-next flags.
                    mode = BackupSelectionViewModelType.kBackupRestore | BackupSelectionViewModelType.kInPlaceRestore | BackupSelectionViewModelType.kCloseOnNext;
                }
                else
                {
                    //Backup is not required. 
                    return false;
                }
            }

            else if (SimWizardContext.Current.CurrentWizardMode == WizardMode.ReconfigureDatabase)
            {
                // In settings repair there is nothing to back up, so the page is skipped before
                // any key check.
                if (SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == InstallClasses.NSSettingsConfigurationMode.kSettingsRepair)
                {
                    //If we are here because of an encryption key problem then we have nothing to backup - the whole process has been designed as a way 
                    // to recover from a problem that means the user cannot open the eSQL window.
                    return false;
                }

                mode = BackupSelectionViewModelType.kRestoreOnly | BackupSelectionViewModelType.kRestoreOnNext;
            }


            // Outside ReconfigureDatabase the key check always decides; in ReconfigureDatabase it
            // decides only when a new SQL server or database is chosen and an existing one is
            // used.
            if ((SimWizardContext.Current.InstallManager.ConfigParams.NewSQLOrDatabaseCreation(SimWizardContext.Current.InstallManager.PreserverdConfigParams) &&
                SimWizardContext.Current.InstallManager.ConfigParams.UseExisting) ||
                SimWizardContext.Current.CurrentWizardMode != WizardMode.ReconfigureDatabase)
            {
                // Can't do anything if the mandatory encryption key is not available.
                return KMSManager.IsKeyAvailableForBackup();
            }

            // Reached only in ReconfigureDatabase when the database choice has not changed.
            return false;
        }
    }
}
