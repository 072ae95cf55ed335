/*
 * Starts the repair and configuration as a background run and follows its outcome through install
 * manager events. Failure events set the wizard to Error and record a message, and configuration
 * completion sets Success. When the install sessions complete, the session state is reported and
 * the wizard advances. ExecuteStep itself never navigates, and Cancel is disabled for the step.
 */
using System;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WizardSteps.Process
{
    /// <summary>
    /// Start the repair
    /// </summary>
    [WizardStep(AllowCancel = false)]
    internal class PerformRepair : WizardStep
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PerformRepair()
        {
            SimWizardContext.Current.InstallManager.ConfigureCompleteEvent		+= new EventHandler<ConfigureProgressEventArgs>(InstallManager_ConfigureCompleteEvent);
            SimWizardContext.Current.InstallManager.InstallFailedEvent			+= new EventHandler<InstallErrorEventArgs>(InstallManager_InstallFailedEvent);
			SimWizardContext.Current.InstallManager.InstallSessionsCompleteEvent	+= new EventHandler<ProgressEventArgs>(InstallManager_InstallSessionsCompleteEvent);
            SimWizardContext.Current.InstallManager.ConfigureFailedEvent	+= new EventHandler<ConfigureProgressEventArgs>(InstallManager_ConfigureFailedEvent);
        }

        /// <summary>
        /// Run step
        /// </summary>
        /// <param name="e"></param>
        public override void ExecuteStep (WizardStepEventArgs e)
		{
            SimWizardContext.Current.InstallManager.BeginPerformRepairAndConfig();
		}

        private void InstallManager_ConfigureFailedEvent(object sender, ConfigureProgressEventArgs e)
        {
            SimWizardContext.Current.SetWizardStatus(Context.WizardStatus.Error);
            // A configuration failure keeps any earlier error message and fills it in only when it
            // is empty.
            if (string.IsNullOrEmpty(SimWizardContext.Current.WizardErrorMessage))
            {
                SimWizardContext.Current.WizardErrorMessage = e.Message;
            }
        }

		private void InstallManager_InstallFailedEvent(object sender, InstallErrorEventArgs e)
		{
            SimWizardContext.Current.SetWizardStatus(Context.WizardStatus.Error);
            // An install failure always overwrites the error message, unlike a configuration
            // failure.
            SimWizardContext.Current.WizardErrorMessage = e.Message;
		}

        private void InstallManager_ConfigureCompleteEvent(object sender, ConfigureProgressEventArgs e)
		{
            SimWizardContext.Current.SetWizardStatus(Context.WizardStatus.Success);
		}

		private void InstallManager_InstallSessionsCompleteEvent(object sender, ProgressEventArgs e)
		{
			// Navigation happens here whatever the session state; an error shows only through the
			// status and the wizard status.
			FireWizardStepStatus(SimWizardContext.Current.InstallManager.State(InstallManagerTask.ExecuteInstallSessions), "Install Sessions Complete");
		  	// The event sender is passed as the navigation source, not this step.
		  	this.Manager.Navigate(sender, WizardStepEventArgs.Next);
		}
	}
}
