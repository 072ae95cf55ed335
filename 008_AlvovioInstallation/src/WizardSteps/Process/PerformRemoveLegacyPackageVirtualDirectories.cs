/*
 * Restarts the core services and removes the legacy Packages virtual directories on a configured
 * 7.0 to 7.5 platform, then navigates on. On other versions it only navigates.
 */
using System;
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.NSConfiguration;
using Alvovio.Installation.PlatformInterface;

namespace Alvovio.Installation.WizardSteps.Process
{
	/// <summary>
	/// Remove legacy package virtual directories
	/// </summary>
	internal class PerformRemoveLegacyPackageVirtualDirectories : WizardStep
	{
        public static string[] BrarezaCoreServices = new string[]
            {"BrarezaClientMsgDispatcher", "BrarezaReceiverService", "AeXSvc"};

		/// <summary>
		/// Run step
		/// </summary>
		/// <param name="e"></param>
		public override void ExecuteStep(WizardStepEventArgs e)
		{
            Version platformVersion = SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, false);

            // Only major 7 with minor at most 5 qualifies; for example 7.5 runs this block, while
            // 7.6 or 8.0 skip it.
            if ((SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured) && (platformVersion.Major == 7) && (platformVersion.Minor <= 5))
            {
                // Activities are paused before the service restart.
                ConfigureNS.SetPauseActivities(true);

                try
                {
                    Logging.LogActivity.ReportInfo("Restarting core services...");

                    // Services are stopped before being started, to give a full restart.
                    Alvovio.Installation.NSConfiguration.ServicesManager.StopCoreServices();

                    Alvovio.Installation.NSConfiguration.ServicesManager.StartCoreServices();

                    Logging.LogActivity.ReportInfo("Restarting core services complete.");
                }
                catch (Exception ex)
                {
                    Logging.LogActivity.ReportException("Failed to restart core services.", ex);
                    // The rethrow skips both the directory removal and the navigation.
                    throw;
                }

                WebSiteManager.RemoveLegacyPackageVirtualDirectories("Packages");
            }

			this.Manager.Navigate(this, e);
		}
	}
}
