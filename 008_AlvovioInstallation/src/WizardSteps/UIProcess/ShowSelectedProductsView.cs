/*
 * Shows the selected-products view, built and wired to the manager on first use. Its section text
 * and installed-product display depend on the wizard mode.
 */
using System;

using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;

namespace Alvovio.Installation.WizardSteps.UIProcess
{
    class ShowSelectedProductsView : WizardUIStep
    {
        private SelectedProductsView view;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            if ( view == null )
            {
                view = new SelectedProductsView();
                view.WizardNavigate += this.Manager.Navigate;
            }
            // Both install modes show installed products with the install caption.
            if (this.Manager.CurrentWizardMode == WizardMode.PlatformInstall || 
                this.Manager.CurrentWizardMode == WizardMode.Install)
            {
                // The format item is filled with an empty string.
                view.SectionText = String.Format(UIStrings.Products_To_Be_Installed, string.Empty);
                view.ShowInstalled = true;
            }
            else if (this.Manager.CurrentWizardMode == WizardMode.CreatePackage)
            {
                view.SectionText = UIStrings.Products_To_Package;
                view.ShowInstalled = false;
            }
            this.Form.SwitchView(view);
        }
    }
}
