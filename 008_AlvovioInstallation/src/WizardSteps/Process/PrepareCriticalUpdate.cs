using System;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WizardSteps.Process
{
    class PrepareCriticalUpdate : WizardStep
    {
        /// <summary>
        /// Method invoked on step navigation  
        /// </summary>
        /// <param name="e"></param>
        public override void ExecuteStep(WizardStepEventArgs e)
        {
            // Back or other actions do nothing, which means no navigation happens for them from
            // this step.
            if (e.Action == WizardStepAction.Next)
            {
                // include the critical product in the list of products to install if it hasn't been selected
                if (Context.SimApplicationContext.Current.ProductListingManager.CriticalInstallProduct != null)
                    SimWizardContext.Current.InstallManager.ComponentsToInstall.Add(Context.SimApplicationContext.Current.ProductListingManager.CriticalInstallProduct);

                //set appropriate flags
                if (SimWizardContext.Current.InstallManager.ComponentsToInstall.ContainsSIM)
                    SimWizardContext.Current.WizardManager.CurrentWizardMode = WizardMode.CriticalSIMUpdate;
                else if (SimWizardContext.Current.InstallManager.ComponentsToInstall.Count == 0 &&
                    SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Count > 0)
                {
                    SimWizardContext.Current.WizardManager.CurrentWizardMode = WizardMode.CriticalUpdateUninstall;
                }

                Manager.Navigate(this, e);
            }
        }
    }
}
