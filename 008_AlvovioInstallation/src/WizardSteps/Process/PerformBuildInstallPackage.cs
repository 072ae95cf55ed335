/*
 * Runs the install-package build as a background task that this step starts but does not wait for.
 * The completion event moves the wizard on: Next on success, Close on failure. Any other result
 * leaves the wizard on this step. Cancel is disabled for the step.
 */
using System;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;

namespace Alvovio.Installation.WizardSteps.Process
{
	/// <summary>
	/// Perform Build Package
	/// </summary>
	[WizardStep(AllowCancel=false)]
	internal class PerformBuildInstallPackage : WizardStep
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PerformBuildInstallPackage()
		{
			SimWizardContext.Current.PackageBuildManager.PackageInstallCompleteEvent += new EventHandler<Context.CompleteEventArgs>(PackageInstallComplete);
		}
		
		/// <summary>
		/// Run step
		/// </summary>
		/// <param name="e"></param>
		public override void ExecuteStep(WizardStepEventArgs e)
		{
			// No navigation happens here; the wizard advances only from PackageInstallComplete.
			SimWizardContext.Current.PackageBuildManager.BeginPerformBuildInstallPackage();		
		}

		private void PackageInstallComplete(object sender, Context.CompleteEventArgs e)
		{
			// Status is reported before navigating, whatever the result.
			this.FireWizardStepStatus(e.Result, "Build Install Package Complete");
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
