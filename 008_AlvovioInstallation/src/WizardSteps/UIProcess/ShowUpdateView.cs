/*
 * Shows the update-products view, created once and hooked to the manager; the step waits for the
 * view to navigate.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowUpdateView : WizardUIStep
	{
		private UpdateProductsView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			if (this.view == null)
			{
				this.view = new UpdateProductsView();
			    this.view.WizardNavigate += this.Manager.Navigate;
			}
			this.Form.SwitchView(this.view);
		}
	}
}
