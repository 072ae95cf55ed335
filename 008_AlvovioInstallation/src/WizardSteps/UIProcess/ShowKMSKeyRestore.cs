using System;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.WizardSteps;
using Alvovio.Installation.WPF.View.BackupSelectionView;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.Context;
using System.Linq;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    [WizardStepAttribute()]
internal class ShowKMSKeyRestore : WizardUIStep
    {
        private WpfBackupSelectionView _view;

        /// <summary>
        /// Unlike the backup step, a reused view is reset with the new mode and title rather than
        /// only having its text changed.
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
                    _view.WizardNavigate += Manager.Navigate;
                }
                else
                {
                    _view.ResetView(mode, null, branding.PageTitle);
                }

                Form.SwitchView(_view);
            }
            else
            {
                Manager.Navigate(this, e);
            }
        }

        /// <summary>
        /// Detect if this page applies in the current mode.
        /// </summary>
        private static bool DetectPageRequired(out BackupSelectionViewModelType mode)
        {
            // if database validation has failed there is no point navigating backwards so switch off restore page and validate as normal.
            mode = BackupSelectionViewModelType.kRestoreOnly | BackupSelectionViewModelType.kRestoreOnNext;
            if (SimWizardContext.Current.WizardStatus == WizardStatus.Error)
            {
                return false;
            }

            // All three must hold: an existing database is used, it is not empty, and the platform
            // version is at least 8.0.0.
            if ((SimWizardContext.Current.InstallManager.ConfigParams.UseExisting) &&
                (SimWizardContext.Current.InstallManager.ConfigParams.ExistingDBIsEmpty == false) && 
                (SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, false) >= new System.Version(8, 0,0))) 
            {
                // Restore page is required when upgrading from 8.0 onwards and there is an existing database.
                return true;
            }
            else
            {
                // No need to restore database.
                return false;
            }
        }
    }
}
