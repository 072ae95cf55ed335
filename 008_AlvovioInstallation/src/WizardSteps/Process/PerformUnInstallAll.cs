/*
 * Removes everything through the uninstall manager's BeginPerformUninstallAll. The result returns
 * only through the two events subscribed in the constructor, each setting the wizard status and
 * advancing to the next step.
 */
using System;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Logging;
using Alvovio.Installation.InstallClasses;
using Alvovio.Installation.Xml;

namespace Alvovio.Installation.WizardSteps.Process
{
    [WizardStep(AllowCancel = false)]
    class PerformUninstallAll : WizardStep
    {
        public PerformUninstallAll()
        {
            SimWizardContext.Current.UninstallManager.UninstallFailedEvent += new EventHandler<UninstallErrorEventArgs>(UninstallManager_UninstallFailedEvent);
            SimWizardContext.Current.UninstallManager.UninstallCompleteEvent += new EventHandler<UninstallProgressEventArgs>(UninstallManager_UninstallCompleteEvent);    
        }

        public override void ExecuteStep(WizardStepEventArgs e)
        {      
            // Unlike PerformUninstall, there is no empty check, so the uninstall always starts.
            SimWizardContext.Current.UninstallManager.BeginPerformUninstallAll();
        }

        private void UninstallManager_UninstallCompleteEvent(object sender, UninstallProgressEventArgs e)
        {
            SimWizardContext.Current.SetWizardStatus(WizardStatus.Success);
            Manager.Navigate(sender, WizardStepEventArgs.Next);
        }

        private void UninstallManager_UninstallFailedEvent(object sender, UninstallErrorEventArgs e)
        {
            SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
            SimWizardContext.Current.WizardErrorMessage = e.Message;
            // Reports the state the manager holds for its PerformUninstall task, then navigates
            // onward even on failure.
            FireWizardStepStatus(
                SimWizardContext.Current.UninstallManager.State(Managers.UninstallManagerTask.PerformUninstall),
                "Uninstall failed: " + e.Message);
            Manager.Navigate(sender, WizardStepEventArgs.Next);
        }
    }
}
