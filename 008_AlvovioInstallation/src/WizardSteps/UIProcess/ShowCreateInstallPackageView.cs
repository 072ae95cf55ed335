/*
 * Shows the create-install-package view, except when moving forward with components already
 * selected; then the step just navigates on. The view is built once and wired to the manager, and
 * leaving the shown view depends on its WizardNavigate event.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowCreateInstallPackageView : WizardUIStep
	{
		private CreateInstallPackageView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			if (e.Action == WizardStepAction.Next && SimWizardContext.Current.InstallManager.ComponentsToInstall.Count > 0)
			{
				this.Manager.Navigate(this, e);
				return;
			}
			if (this.view == null)
			{
				this.view = new CreateInstallPackageView();
				this.view.WizardNavigate += new WizardStepEventHandler(this.Manager.Navigate);
			}
			this.Form.SwitchView(this.view);
		}
	}
}
