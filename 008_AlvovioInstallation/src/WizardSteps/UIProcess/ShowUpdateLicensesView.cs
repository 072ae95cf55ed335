/*
 * Shows the licensing view in Update mode, always with the install-licenses text. The view is
 * built once, and its WizardNavigate event drives navigation.
 */
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowUpdateLicensesView : WizardUIStep
	{
		private WpfLicensingView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			if (this.view == null)
			{
				this.view = new WpfLicensingView(LicensingViewModelType.Update, UIStrings.Evaluate_Or_Install_LicensesForInstalled, UIStrings.Brareza_Product_Licensing);
				this.view.WizardNavigate += new WizardStepEventHandler(this.Manager.Navigate);
			}
			this.Form.SwitchView(this.view);
		}
	}
}
