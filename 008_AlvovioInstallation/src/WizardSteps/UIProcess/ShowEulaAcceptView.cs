/*
 * Shows the EULA acceptance view, building it and hooking its navigation to the manager on first
 * use. The step never navigates itself, so leaving depends on the view raising WizardNavigate.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowEulaAcceptView : WizardUIStep
	{
		private EulaAcceptView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			if (this.view == null)
			{
				this.view = new EulaAcceptView();
				this.view.WizardNavigate += new WizardStepEventHandler(this.Manager.Navigate);
			}
			this.Form.SwitchView(this.view);
		}
	}
}
