/*
 * Decides whether the KMS key backup/restore page must be shown and, if so, in which mode.
 * DetectPageRequired reads the shared wizard context (status, wizard mode, repair and
 * reconfiguration parameters) and combines KMSViewModelType flags into the mode. When the page is
 * not needed, the step navigates on at once. Otherwise one WpfKMSView is built on first use and
 * reset on later runs, and its navigation events go to the manager.
 */
using System.Windows.Controls;

using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;
using Alvovio.Installation.Model;
using Alvovio.Installation.WPF.View.KMSView;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.InstallClasses;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    class ShowKMSKeyBackup : WizardUIStep
    {
        /// <summary>
        /// Kept across runs so the view is built and subscribed to Manager.Navigate only once.
        /// </summary>
        private WpfKMSView _view = null ;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            KMSViewModelType dataToDisplay;

            // A false result skips the page by navigating on immediately.
            if (!DetectPageRequired(out dataToDisplay))
            {
                Manager.Navigate(this, e);
                return;
            }

            KMSViewModel.KMSViewBranding kmsBranding = KMSViewModel.GetCurrentBranding(dataToDisplay);

            if (_view == null)
            {
                _view = new WpfKMSView(dataToDisplay, UIStrings.KMS_Help, kmsBranding.PageTitle);
                _view.WizardNavigate += Manager.Navigate;                    
            }
            else
            {
                // Null is passed for the help text on a reset, unlike the first construction,
                // which passes UIStrings.KMS_Help.
                _view.ResetView(dataToDisplay, null, kmsBranding.PageTitle);
            }

            this.Form.SwitchView(_view);
        }

        /// <summary>
        /// Returns false whenever the page is unnecessary; mode is meaningful only when the result
        /// is true.
        /// </summary>
        private bool DetectPageRequired(out KMSViewModelType mode)
        {
            // Backup-only is the default, kept by modes that no branch below changes.
            mode = KMSViewModelType.kKMSKeysBackupOnly;
            bool fRestoreModeSet = false;

            if (SimWizardContext.Current.WizardStatus == WizardStatus.Error)
                return false;

            if (Manager.CurrentWizardMode == WizardMode.RepairITMS )
            {
                // Clean and reconfigure repairs need restore only, and only when KMS-related
                // database settings changed, a new SQL server or database is involved, and
                // UseExisting is set.
                if (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kClean ||
  			        SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kReconfigure)
                {
                    if (!SimWizardContext.Current.InstallManager.RepairParameters.KMSRelatedDatabaseSettingsChanged)
                        return false;

                    if (!SimWizardContext.Current.InstallManager.ConfigParams.NewSQLOrDatabaseCreation(SimWizardContext.Current.InstallManager.PreserverdConfigParams))
                        return false;

                     if (!SimWizardContext.Current.InstallManager.ConfigParams.UseExisting)
                        return false;

                    mode = KMSViewModelType.kKMSKeysRestoreOnly | KMSViewModelType.kKMSKeysRestoreOnNext;
                    fRestoreModeSet = true;
                }
                else if(SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode != RepairSelectionMode.kKMS)
                {
                    return false;
                }
            }           

            if (!fRestoreModeSet)
            {
                if (SimWizardContext.Current.CurrentWizardMode == WizardMode.RepairITMS )
                {
                    // Used for a RepairITMS run that did not take the restore-only branch, such as
                    // a kKMS repair.
                    mode = KMSViewModelType.kKMSKeysBackupRestore| KMSViewModelType.kKMSKeysInPlaceRestore | KMSViewModelType.kKMSKeysCloseOnNext; 
                }
                else if (SimWizardContext.Current.CurrentWizardMode == WizardMode.ReconfigureDatabase)
                {
                    // Settings-only repair in database reconfiguration never shows the page.
                    if (SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == NSSettingsConfigurationMode.kSettingsRepair)
                    {
                        return false;
                    }

                    mode = KMSViewModelType.kKMSKeysRestoreOnly | KMSViewModelType.kKMSKeysRestoreOnNext; 
                }
            }

            // && binds tighter than ||. For example, in ReconfigureDatabase with UseExisting true
            // but no new server or database, the first part is true, so the page is skipped. In
            // any mode, no key available for backup also skips it.
            bool fNoBackup = (!SimWizardContext.Current.InstallManager.ConfigParams.NewSQLOrDatabaseCreation(SimWizardContext.Current.InstallManager.PreserverdConfigParams) || 
                            !SimWizardContext.Current.InstallManager.ConfigParams.UseExisting) &&
                            SimWizardContext.Current.CurrentWizardMode == WizardMode.ReconfigureDatabase ||
                            !KMSManager.IsKeyAvailableForBackup();

            return !fNoBackup;
        }
    }
}
