using System;
using System.IO;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WizardSteps.Process
{
	/// <summary>
	/// Perform Build Migration Package
	/// </summary>
	[WizardStep(AllowCancel=false)]
	internal class PerformBuildMigrationPackage : WizardStep
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PerformBuildMigrationPackage()
		{
			SimWizardContext.Current.PackageBuildManager.PackageMigrationWizardCompleteEvent += new EventHandler<Context.CompleteEventArgs>(PackageMigrationWizardComplete);
		}
		
		/// <summary>
		/// Run step
		/// </summary>
		/// <param name="e"></param>
		public override void ExecuteStep(WizardStepEventArgs e)
		{
			string migrationPath = string.Empty;

			// Builds only when the migration wizard is selected and the registry bypass is off.
			if (((SimWizardContext.Current.InstallManager.OptionalInstallsSettings.InstallMigrationWizard) &&
				(SimRegistry.MigrationPackageByPassEnabled() == false)))
			{	
				//
				// Build 
				//
				SimWizardContext.Current.PackageBuildManager.PackageFilenamePrefix	= SimSkin.Current.BrandName + "_Migration_Package";
				// If the install directory setting is null the path becomes just the relative
				// folder name.
				SimWizardContext.Current.PackageBuildManager.PackagePath			= SimRegistry.GetSimSetting(SimSetting.InstallDir)?.ToString() + "MigrationPackage\\";
				SimWizardContext.Current.PackageBuildManager.BeginPerformBuildMigrationPackages();
			}
			else
			{
				//
				// Skipping migration build package so if we have a
				// path to the migration package then it needs to be 
				// reset so the uninstall process can find it ok
                //
                migrationPath = SimRegistry.GetSimSetting(SimSetting.InstallDir)?.ToString() + "MigrationPackage\\";
                // When skipping, the path is set only if the folder exists, so an earlier package
                // location stays findable for uninstall.
                if (Directory.Exists(migrationPath))
                {
                    SimWizardContext.Current.PackageBuildManager.PackagePath = migrationPath;
                }

                // The skip path navigates at once; the build path waits for the completion event.
                Manager.Navigate(this, WizardStepEventArgs.Next);

			}
			
		}

		private void PackageMigrationWizardComplete(object sender, Context.CompleteEventArgs e)
		{
			this.FireWizardStepStatus(e.Result, "Build Migration Wizard Packages Complete");
			// Results other than success or failure leave the wizard on this step.
			if (e.Result == ManagerTaskState.CompletedSuccess) 
			{
				this.Manager.Navigate(this, WizardStepEventArgs.Next);				
			}
			else if(e.Result == ManagerTaskState.CompletedFailed)
			{
				this.Manager.Navigate(this,WizardStepEventArgs.Close);
			}
		}
	}
}
