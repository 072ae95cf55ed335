/*
 * Shows the readiness-check view only when the selected components require readiness checks, and
 * otherwise navigates on. The view is created once and wired to the manager.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowInstallReadinessCheckView : WizardUIStep
	{
		public InstallReadinessCheckView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			if (SimWizardContext.Current.InstallManager.ComponentsToInstall.RequireReadinessChecks)
			{
				if (this.view == null)
				{
					this.view = new InstallReadinessCheckView();
					this.view.WizardNavigate += new WizardStepEventHandler(this.Manager.Navigate);
				}
			    // This flag is reset on every showing, including when the cached view is reused.
			    this.view.isItemListClearedRecently = false;
				this.Form.SwitchView(this.view);
				return;
			}
			Manager.Navigate(this, e);
		}
	}
}
