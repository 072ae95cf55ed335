/*
 * Empties the shared list of components to install each time this step runs. It then shows a
 * single products view built on first use, whose navigation events go to the manager.
 */
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.UI;


namespace Alvovio.Installation.WizardSteps.UIProcess
{
    class ShowModifyProductsView : WizardUIStep
    {
        private ModifyProductsView view;

        protected override void ExecuteUIStep(WizardStepEventArgs e)
        {
            // The clear runs on every entry, including returns to this page, so earlier selections
            // are dropped.
            SimWizardContext.Current.InstallManager.ComponentsToInstall.Clear();
            if (view == null)
            {
                view = new ModifyProductsView();
                view.WizardNavigate += this.Manager.Navigate;
            }
            
            this.Form.SwitchView(view);
        }
    }
}
