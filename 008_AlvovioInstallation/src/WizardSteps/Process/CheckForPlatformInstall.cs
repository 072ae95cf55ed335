/*
 * Switches the wizard to PlatformInstall mode when NoNS is off, the listing reports the platform
 * as not installed and the wizard is not creating an install list. In every case it then navigates
 * on unchanged.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
namespace Alvovio.Installation.WizardSteps.Process
{
	internal class CheckForPlatformInstall : WizardStep
	{
		public override void ExecuteStep(WizardStepEventArgs e)
		{
			if (!SimApplicationContext.Current.NoNS && SimApplicationContext.Current.ProductListingManager.PlatformInstalled == false && SimWizardContext.Current.CurrentWizardMode != WizardMode.CreateInstallList)
			{
				SimWizardContext.Current.WizardManager.CurrentWizardMode = WizardMode.PlatformInstall;
			}
			Manager.Navigate(this, e);
		}
	}
}
