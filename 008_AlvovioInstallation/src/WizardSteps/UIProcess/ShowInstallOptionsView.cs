/*
 * Shows the install options page when the wizard is in InstallOptions or CreatePackage mode, or
 * when the chosen components offer install options; otherwise the manager moves on. The view is
 * created once and reused.
 */
using System.Windows.Forms;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;
using Alvovio.Installation.Xml;


namespace Alvovio.Installation.WizardSteps.UIProcess
{
	[WizardStepAttribute()]
	class ShowInstallOptionsView : WizardUIStep
	{
        InstallOptionsView view;

		protected override void ExecuteUIStep(WizardStepEventArgs e)
		{
            // The product listing is cast to PartialProductListing, and its products are checked
            // against the components chosen for install.
            var helper =
                new OptionalInstallsSelector(
                    ((PartialProductListing)SimApplicationContext.Current.ProductListingManager.ProductListing).Products.Values,
                    SimWizardContext.Current.InstallManager.ComponentsToInstall)
                {
                    // Tells the selector about create-package mode before the availability check
                    // below uses it.
                    IsCreatePackageWizard = SimWizardContext.Current.CurrentWizardMode == WizardMode.CreatePackage
                };

            // Any status other than NotApplicable is enough to show the page.
            var isOptionSelectable = helper.OptionalProductsAvailable(ProductType.InstallOptions);

            // show this form if user explicitly entered install parameters mode 
            // or if the selected product(s) contain install options
            if (SimWizardContext.Current.CurrentWizardMode == WizardMode.InstallOptions
                || SimWizardContext.Current.CurrentWizardMode == WizardMode.CreatePackage
                || isOptionSelectable != OptionalInstallsSelector.AvailabilityStatus.NotApplicable)
            {
                if (view == null)
                {
                    view = new InstallOptionsView();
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
