/*
 * Shows the install location page only in PlatformInstall mode; in every other mode the step hands
 * straight back to the manager to move on.
 */
using System.Windows.Forms;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    [WizardStepAttribute()]
	class ShowInstallLocationView : WizardUIStep
	{
        InstallLocationView view;

		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
            // show this form in a pre-defined context only
            if (SimWizardContext.Current.WizardManager.CurrentWizardMode == WizardMode.PlatformInstall)
            {
                // Built once and reused, so the navigation handler is attached only one time.
                if (view == null)
                {
                    view = new InstallLocationView();
                    view.WizardNavigate += Manager.Navigate;
                }

                Form.SwitchView(view);
            }
            else
            {
                Manager.Navigate(this, e);
            }
		}
	}
}
