/*
 * Reconfigures the database. It inherits the InstallManager event wiring of
 * PerformRepairAndReConfiguration and replaces its ExecuteStep. It sets the manager to
 * kReconfigureDatabase and then branches on the selected mode: database-only starts database
 * reconfiguration, settings repair refreshes installed products and navigates on at once, and any
 * other mode starts NS reconfiguration.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.InstallClasses;

namespace Alvovio.Installation.WizardSteps.Process
{
	[WizardStep(AllowCancel = false)]
	internal class PerformDatabaseReConfiguration : PerformRepairAndReConfiguration
	{
		public override void ExecuteStep(WizardStepEventArgs e)
		{
			SimWizardContext.Current.InstallManager.ManagerReconfigurationMode = InstallManager.ReconfigurationMode.kReconfigureDatabase;
			// Database-only mode runs the database reconfiguration alone, without the settings
			// reconfiguration.
			if (SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == NSSettingsConfigurationMode.kDatabaseConfig)
			{
				SimWizardContext.Current.InstallManager.BeginDatabaseReconfiguration();
				return;
			}
			// This is the only branch that navigates from here; the other two hand off to the
			// manager.
			if (SimWizardContext.Current.InstallManager.NSReconfigurationParameters.SelectedMode == NSSettingsConfigurationMode.kSettingsRepair)
			{
				SimApplicationContext.Current.ProductListingManager.SetInstalledProducts(ActionType.kReConfiguration);
				Manager.Navigate(this, e);
				return;
			}
			SimWizardContext.Current.InstallManager.BeginNSReconfiguration();
		}
	}
}
