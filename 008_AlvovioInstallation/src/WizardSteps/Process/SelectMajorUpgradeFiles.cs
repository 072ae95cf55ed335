using System;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses.Utils;


namespace Alvovio.Installation.WizardSteps.Process
{
    class SelectMajorUpgradeFiles : WizardStep
    {
        /// <summary>
        /// Method invoked on step navigation  
        /// </summary>
        /// <param name="e"></param>
        public override void ExecuteStep(WizardStepEventArgs e)
        {
            //Check if user navigated to next step else do nothing
            if (e.Action == WizardStepAction.Next)
            {
                //Save the selected products and replace them with the upgrade product
                MajorUpgrade.SaveSelectedProductsThenReplaceWithUpgradeProduct(SimWizardContext.Current.InstallManager.ComponentsToInstall);
            }
            Manager.Navigate(this, e);
        }
    }
}
