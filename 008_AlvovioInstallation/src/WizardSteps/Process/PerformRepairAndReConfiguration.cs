/*
 * Runs repair and reconfiguration through the shared InstallManager and advances the wizard when
 * its install sessions finish. The constructor subscribes handlers for configure-complete,
 * configure-failed, install-failed and install-sessions-complete. ExecuteStep picks a
 * reconfiguration mode from the repair selection and calls BeginPerformRepairAndConfig. It leaves
 * navigation to the sessions-complete handler. Failure handlers record Error status and a message,
 * and configure-complete records Success.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;
using System;

namespace Alvovio.Installation.WizardSteps.Process
{
	[WizardStep(AllowCancel = false)]
	internal class PerformRepairAndReConfiguration : WizardStep
	{
		/// <summary>
		/// The base constructor also runs when a subclass such as PerformDatabaseReConfiguration is
		/// created, so subclasses get the same handlers.
		/// </summary>
		public PerformRepairAndReConfiguration()
		{
			SimWizardContext.Current.InstallManager.ConfigureCompleteEvent += new EventHandler<ConfigureProgressEventArgs>(InstallManager_ConfigureCompleteEvent);
			SimWizardContext.Current.InstallManager.InstallFailedEvent += new EventHandler<InstallErrorEventArgs>(InstallManager_InstallFailedEvent);
			SimWizardContext.Current.InstallManager.InstallSessionsCompleteEvent += new EventHandler<ProgressEventArgs>(InstallManager_InstallSessionsCompleteEvent);
			SimWizardContext.Current.InstallManager.ConfigureFailedEvent += new EventHandler<ConfigureProgressEventArgs>(InstallManager_ConfigureFailedEvent);
		}

		/// <summary>
		/// Settings change only in RepairITMS mode, and the three repair selections are checked on
		/// their own. In any other mode or selection, the manager's reconfiguration mode and
		/// ForceSolutionsReconfiguration keep their earlier values when BeginPerformRepairAndConfig
		/// starts.
		/// </summary>
		public override void ExecuteStep(WizardStepEventArgs e)
		{
			if (this.Manager.CurrentWizardMode == WizardMode.RepairITMS && SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kFullRepair)
			{
				SimWizardContext.Current.InstallManager.ManagerReconfigurationMode = InstallManager.ReconfigurationMode.kRepairAndReconfigure;
				SimWizardContext.Current.InstallManager.ConfigParams.ForceSolutionsReconfiguration = true;
			}
			if (this.Manager.CurrentWizardMode == WizardMode.RepairITMS && SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kReconfigure)
			{
				// Installed products that depend on the selection are reconfigured only when
				// NewSQLOrDatabaseCreation, which compares the current and preserved config
				// params, returns false.
				SimWizardContext.Current.InstallManager.ReconfigureInstalledProductsThatDependFromSelected = !SimWizardContext.Current.InstallManager.ConfigParams.NewSQLOrDatabaseCreation(SimWizardContext.Current.InstallManager.PreserverdConfigParams);
				SimWizardContext.Current.InstallManager.ManagerReconfigurationMode = InstallManager.ReconfigurationMode.kReconfigureDatabase;
				SimWizardContext.Current.InstallManager.ConfigParams.ForceSolutionsReconfiguration = true;
			}
			if (this.Manager.CurrentWizardMode == WizardMode.RepairITMS && SimWizardContext.Current.InstallManager.RepairParameters.SelectedRepairMode == RepairSelectionMode.kMSIRepair)
			{
				SimWizardContext.Current.InstallManager.ManagerReconfigurationMode = InstallManager.ReconfigurationMode.kRepairOnly;
				SimWizardContext.Current.InstallManager.ConfigParams.ForceSolutionsReconfiguration = false;
			}
			SimWizardContext.Current.InstallManager.BeginPerformRepairAndConfig();
		}

		/// <summary>
		/// These three handlers are static because they touch only the shared context, while the
		/// sessions handler needs this step for FireWizardStepStatus.
		/// </summary>
		private static void InstallManager_ConfigureFailedEvent(object sender, ConfigureProgressEventArgs e)
		{
			SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
			// An error message that is already set is kept; only the install-failure handler
			// overwrites it.
			if (string.IsNullOrEmpty(SimWizardContext.Current.WizardErrorMessage))
			{
				SimWizardContext.Current.WizardErrorMessage = e.Message;
			}
		}

		private static void InstallManager_InstallFailedEvent(object sender, InstallErrorEventArgs e)
		{
			SimWizardContext.Current.SetWizardStatus(WizardStatus.Error);
			SimWizardContext.Current.WizardErrorMessage = e.Message;
		}

		private static void InstallManager_ConfigureCompleteEvent(object sender, ConfigureProgressEventArgs e)
		{
			SimWizardContext.Current.SetWizardStatus(WizardStatus.Success);
		}

		private void InstallManager_InstallSessionsCompleteEvent(object sender, ProgressEventArgs e)
		{
			// The reported status is the manager's state for the ExecuteInstallSessions task.
			base.FireWizardStepStatus(SimWizardContext.Current.InstallManager.State(InstallManagerTask.ExecuteInstallSessions), "Reconfiguration Sessions Complete");
			SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(ActionType.kReConfiguration);
			// The navigation source is the event's sender, not this step.
			Manager.Navigate(sender, WizardStepEventArgs.Next);
		}
	}
}
