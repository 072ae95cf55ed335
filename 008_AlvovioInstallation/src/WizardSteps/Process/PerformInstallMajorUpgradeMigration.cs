using System;
using System.Linq;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Xml;
using Alvovio.Installation.Logging;
using Alvovio.Installation.InstallClasses;
using System.Windows.Forms;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Context;


namespace Alvovio.Installation.WizardSteps.Process
{
    /// <summary>
    /// Migrates installed applications for a major upgrade; unlike the other install steps it
    /// allows cancel, and it leaves through either install failure or a shutdown request.
    /// </summary>
    class PerformInstallMajorUpgradeMigration : WizardStep
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public PerformInstallMajorUpgradeMigration()
        {
            // this handler is invoked by the install manager when an exception occurrs during install processing
            SimWizardContext.Current.InstallManager.ShutdownRequestEvent += new EventHandler<ShutdownEventArgs>(InstallManager_ShutdownEvent);
            // Both handlers stay attached for the life of the step; InstallFailed moves to the
            // next step, while a shutdown request turns into shutdown navigation.
            SimWizardContext.Current.InstallManager.InstallFailedEvent += new EventHandler<InstallErrorEventArgs>(InstallManager_InstallFailedEvent);
        }

        /// <summary>
        /// Handles the install manager's InstallFailed event which is fired if a failure occurs during installing files
        /// </summary>
        void InstallManager_InstallFailedEvent(object sender, InstallErrorEventArgs e)
        {
            SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
            SimWizardContext.Current.WizardErrorMessage = e.Message;
            // CannotContinue marks the step as failed, but navigation still goes to Next so the
            // wizard can reach its result page.
            FireWizardStepStatus(WizardStepStatus.CannotContinue, "Install failed: " + e.Message);
            Manager.Navigate(sender, WizardStepEventArgs.Next);
        }
        /// <summary>
        /// Starts the install process
        /// </summary>
        public override void ExecuteStep(WizardStepEventArgs e)
        {
            // This only starts the migration; the step leaves through one of the two event
            // handlers above.
            SimWizardContext.Current.InstallManager.BeginPerformInstallMajorUpgradeApp();
        }

        /// <summary>
        /// Handles the Shutdown event from the install manager
        /// </summary>
        void InstallManager_ShutdownEvent(object sender, ShutdownEventArgs e)
        {
            // The reason is passed on unchanged, so the wizard manager decides how to shut down.
            this.Manager.Navigate(this, WizardStepEventArgs.Shutdown(e.Reason));
        }

    }
}
