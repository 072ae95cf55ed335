/*
 * Sets the licence-request page title and help text, then hands control straight back to the
 * manager with no view of its own.
 */
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;
using Alvovio.Installation.InstallClasses;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    class ShowDownloadLicensesView : WizardUIStep
    {
        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            this.Form.PageTitle = UIStrings.RequestingLicenses;
            this.Form.HelpText = UIStrings.RequestingLicensesHelp;
            // Navigating immediately means this step shows no page and waits for no input.
            this.Manager.Navigate(this, e);
        }
    }
}
