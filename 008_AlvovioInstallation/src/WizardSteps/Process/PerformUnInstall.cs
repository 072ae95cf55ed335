/*
 * Uninstalls the selected components. ExecuteStep starts the uninstall through the uninstall
 * manager when anything is selected, and the completion and failure events subscribed in the
 * constructor set the wizard status and move on.
 */
using System;
using System.Linq;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Managers;
using Alvovio.Installation.Context;
using Alvovio.Installation.Xml;


namespace Alvovio.Installation.WizardSteps.Process
{
    [WizardStep(AllowCancel = false)]
    class PerformUninstall : WizardStep
    {
        public PerformUninstall()
        {
            SimWizardContext.Current.UninstallManager.UninstallFailedEvent += new EventHandler<UninstallErrorEventArgs>(UninstallFailed);
            SimWizardContext.Current.UninstallManager.UninstallCompleteEvent += new EventHandler<UninstallProgressEventArgs>(UninstallComplete);
            
        }

        public override void ExecuteStep(WizardStepEventArgs e)
        {
            // With an empty ComponentsToUninstallDictionary no uninstall starts and no event will
            // fire, so the step navigates itself with the original arguments.
            if (SimWizardContext.Current.UninstallManager.ComponentsToUninstallDictionary.Any())
            {
                SimWizardContext.Current.UninstallManager.BeginPerformUninstall();
            }
            else
            {
                Manager.Navigate(this, e);
            }
        }

        private void UninstallComplete(object sender, UninstallProgressEventArgs e)
        {
            SimWizardContext.Current.SetWizardStatus(WizardStatus.Success);
            // Both outcomes refresh the installed-products list before moving on, so it reflects
            // what was actually removed.
            SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(
                ProductListingManager.get_installed_flags.All_if_not_upgrading_sim_then_installed);
            Manager.Navigate(sender, WizardStepEventArgs.Next);
        }

        private void UninstallFailed(object sender, UninstallErrorEventArgs e)
        {
            SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
            SimWizardContext.Current.WizardErrorMessage = e.Message;
            // After reporting CannotContinue and keeping the message, failure still navigates to
            // the next step.
            FireWizardStepStatus(WizardStepStatus.CannotContinue, "Uninstall failed: " + e.Message);
            SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(
                ProductListingManager.get_installed_flags.All_if_not_upgrading_sim_then_installed);
            Manager.Navigate(sender, WizardStepEventArgs.Next);
        }
    }
}
