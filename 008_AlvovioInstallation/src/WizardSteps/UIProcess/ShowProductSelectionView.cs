using System.Windows.Forms;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.WPF.View.ProductSelectionView;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.InstallClasses;


namespace Alvovio.Installation.WizardSteps.UIProcess
{
	/// <summary>
	/// This is a legacy from when the eSQL was itself a component that could be repaired or de-installed
	/// </summary>
    [WizardStepAttribute()]
    internal class ShowProductSelectionView : WizardUIStep
	{
        private WpfProductSelectionView view;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {

            // Shown for MSI repair, reconfigure repair or uninstall; uninstall uses its own mode
            // and strings.
            if ( SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kMSIRepair 
                || SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode  == RepairSelectionMode.kReconfigure
                || SimWizardContext.Current.CurrentWizardMode == WizardMode.Uninstall)
            {
                ProductSelectionViewModelType mode = (SimWizardContext.Current.CurrentWizardMode == WizardMode.Uninstall) ? ProductSelectionViewModelType.Uninstall : ProductSelectionViewModelType.Repair;

                string pageTitle, helpText;
                ProductSelectionViewModel.GetWizardStrings(mode, out pageTitle, out helpText);

                if (view == null)
                {
                    view = new WpfProductSelectionView(mode, helpText, pageTitle);
                    view.WizardNavigate += Manager.Navigate;
                }
                else
                {
                    view.PageTitle = pageTitle;
                    view.HelpText = helpText;
                }

                Form.SwitchView(view);
            }
            else
            {
                // Rebuilt only while the repair mode is still Invalid, so a selection made earlier
                // in the wizard is not overwritten when skipping.
                if (SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kInvalid)
                {
                    // Only if Repair Messages have not already been displayed - we don't want to rebuild after a backup/restore or encryption key entry.
                    SimWizardContext.Current.InstallManager.ComponentsToRepair = InstallClasses.PL.DependencyWalker.BuildComponentSelectionFromInstalledListForReconfig();
                }

                Manager.Navigate(this, e);		// Ignore this step
            }
        }
	}
}
