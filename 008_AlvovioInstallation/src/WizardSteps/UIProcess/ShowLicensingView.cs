/*
 * Shows the licensing view when the wizard has no error and the selection requires licenses, and
 * otherwise navigates on. CreatePackage mode uses the package type and text, and every other mode
 * uses the install ones.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;
using Alvovio.Installation.ViewModel;
using Alvovio.Installation.WPF.View;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
	internal class ShowLicensingView : WizardUIStep
	{
		private WpfLicensingView view;
		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
			if (SimWizardContext.Current.WizardStatus != WizardStatus.Error && SimWizardContext.Current.InstallManager.ComponentsToInstall.RequireLicenses)
			{
				LicensingViewModelType type = LicensingViewModelType.Install;
				string text = UIStrings.Evaluate_Or_Install_LicensesForInstalled;
				if (this.Manager.CurrentWizardMode == WizardMode.CreatePackage)
				{
					type = LicensingViewModelType.Package;
					text = UIStrings.Evaluate_Or_Apply_Licenses_Package;
				}
				// The type and text are fixed when the view is first built, so a later change of
				// wizard mode does not change the cached view.
				if (this.view == null)
				{
					this.view = new WpfLicensingView(type, text, UIStrings.Brareza_Product_Licensing);
					this.view.WizardNavigate += new WizardStepEventHandler(this.Manager.Navigate);
				}
				this.Form.SwitchView(this.view);
				return;
			}
			this.Manager.Navigate(this, e);
		}
	}
}
