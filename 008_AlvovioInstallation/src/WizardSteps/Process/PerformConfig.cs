/*
 * Runs the configuration phase and turns InstallManager events into wizard status and navigation.
 * The constructor subscribes four handlers on the shared InstallManager, so the step must be built
 * before ExecuteStep calls BeginConfig. ExecuteStep does not navigate itself. Failures set Error
 * status, configure-complete sets Success, and only the sessions-complete handler reports the
 * session state, refreshes installed products for reconfiguration and moves to Next.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using System;

namespace Alvovio.Installation.WizardSteps.Process
{
	[WizardStep(AllowCancel = false)]
	internal class PerformConfig : WizardStep
	{
		public PerformConfig()
		{
			// Each constructed instance adds its own handlers, and nothing in this class removes
			// them.
			SimWizardContext.Current.InstallManager.ConfigureCompleteEvent += new EventHandler<ConfigureProgressEventArgs>(this.InstallManager_ConfigureCompleteEvent);
			SimWizardContext.Current.InstallManager.InstallFailedEvent += new EventHandler<InstallErrorEventArgs>(this.InstallManager_InstallFailedEvent);
			SimWizardContext.Current.InstallManager.InstallSessionsCompleteEvent += new EventHandler<ProgressEventArgs>(this.InstallManager_InstallSessionsCompleteEvent);
			SimWizardContext.Current.InstallManager.ConfigureFailedEvent += new EventHandler<ConfigureProgressEventArgs>(this.InstallManager_ConfigureFailedEvent);
		}

		public override void ExecuteStep(WizardStepEventArgs e)
		{
			SimWizardContext.Current.InstallManager.BeginConfig();
		}

		private void InstallManager_ConfigureFailedEvent(object sender, ConfigureProgressEventArgs e)
		{
			SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
			// A configure failure fills the message only when none is set yet, so an earlier
			// message is kept. The install-failure handler below overwrites it instead.
			if (string.IsNullOrEmpty(SimWizardContext.Current.WizardErrorMessage))
			{
				SimWizardContext.Current.WizardErrorMessage = e.Message;
			}
		}

		private void InstallManager_InstallFailedEvent(object sender, InstallErrorEventArgs e)
		{
			SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
			SimWizardContext.Current.WizardErrorMessage = e.Message;
		}

		private void InstallManager_ConfigureCompleteEvent(object sender, ConfigureProgressEventArgs e)
		{
			SimWizardContext.Current.SetWizardStatus(WizardStatus.Success);
		}

		private void InstallManager_InstallSessionsCompleteEvent(object sender, ProgressEventArgs e)
		{
			base.FireWizardStepStatus(SimWizardContext.Current.InstallManager.State(InstallManagerTask.ExecuteInstallSessions), "Install Sessions Complete");
			SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(ActionType.kReConfiguration);
			// The navigation source is the event's sender, not this step.
			Manager.Navigate(sender, WizardStepEventArgs.Next);
		}
	}
}
