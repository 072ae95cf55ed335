using System;
using Alvovio.Installation.Context.WizardProcess;


namespace Alvovio.Installation.WizardSteps.Process
{
    /// <summary>
    /// Upgrades the installer itself; the only handler attached is for shutdown, so leaving the
    /// step depends on the install manager raising it.
    /// </summary>
    class PerformUpgradeSIM : WizardStep
    {
        public PerformUpgradeSIM()
        {
            // this handler is invoked by the install manager when an exception occurrs during install processing
            SimWizardContext.Current.InstallManager.ShutdownRequestEvent += new EventHandler<ShutdownEventArgs>(InstallManager_ShutdownEvent);
        }

        /// <summary>
        /// Starts the upgrade SIM process
        /// </summary>
        public override void ExecuteStep(WizardStepEventArgs e)
        {
            // This only starts the upgrade; shutdown navigation is the only exit wired here.
            SimWizardContext.Current.InstallManager.BeginPerformUpgradeSIM();
        }

        /// <summary>
        /// Handles the install manager event(when an exception occurrs during install processing)
        /// </summary>
        private void InstallManager_ShutdownEvent(object sender, ShutdownEventArgs e)
        {
            // The manager's reason is passed through so the wizard can shut down for restart.
            this.Manager.Navigate(this, WizardStepEventArgs.Shutdown(e.Reason));
        }
    }
}
