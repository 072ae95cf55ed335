/*
 * Runs the install readiness checks asynchronously and reports their outcome as step status. The
 * completion handler reports a failed task, or a task that succeeded but blocks installation. In
 * non-UI mode it advances the wizard itself. ExecuteStep starts the checks only once, and only
 * when the components require them. It navigates straight away in UI mode, or when no checks are
 * needed.
 */
using Alvovio.Installation.Context;
using Alvovio.Installation.Context.WizardProcess;
using Alvovio.Installation.Xml;
using System;
using System.Resources;

namespace Alvovio.Installation.WizardSteps.Process
{
    /// <summary>
    /// Perform install readiness checks
    /// </summary>
    internal class PerformInstallReadinessChecks : WizardStep
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PerformInstallReadinessChecks()
        {
            SimWizardContext.Current.ReadinessCheckManager.InstallReadinessCheckCompleteEvent += new EventHandler<ProgressEventArgs>(ReadinessCheckManager_InstallReadinessCheckCompleteEvent);
        }

        private void ReadinessCheckManager_InstallReadinessCheckCompleteEvent(object sender, ProgressEventArgs e)
        {
            // The context can be gone when the event arrives late, so the handler does nothing in
            // that case.
            if (SimWizardContext.Current != null)
            {
                // A task that did not succeed reports its own state, and the installation-allowed
                // test is then skipped.
                if (SimWizardContext.Current.ReadinessCheckManager.State(ReadinessCheckManagerTask.PerformInstallReadinessCheck) !=
                                ManagerTaskState.CompletedSuccess)
                {
                    FireWizardStepStatus(SimWizardContext.Current.ReadinessCheckManager.State(ReadinessCheckManagerTask.PerformInstallReadinessCheck),
                                                "Install Readiness Check Complete");
                }
                // Check to see if need to get any additional user input before proceeding.

                else if (!SimWizardContext.Current.ReadinessCheckManager.InstallationAllowed)
                {
                    // The checks ran successfully but at least one of them blocks installation, so
                    // the user cannot continue.
                    FireWizardStepStatus(WizardStepStatus.CannotContinue,
                                                "Did not pass one or more install readiness checks");


                }

                // Only non-UI mode advances automatically after the checks; in UI mode the user
                // moves on from the displayed results.
                if (SimWizardContext.Current.ReadinessCheckManager.InstallationAllowed && SimWizardContext.Current.WizardManager.NonUImode)
                {
                    this.Manager.Navigate(this, WizardStepEventArgs.Next);
                }
            }
        }

        /// <summary>
        /// Run step
        /// </summary>
        /// <param name="e"></param>
        public override void ExecuteStep(WizardStepEventArgs e)
        {
            if (e.Action == WizardStepAction.Next)
            {
                if (SimWizardContext.Current.InstallManager.ComponentsToInstall.RequireReadinessChecks &&
                    (SimWizardContext.Current.ReadinessCheckManager.State(ReadinessCheckManagerTask.PerformInstallReadinessCheck) == ManagerTaskState.NotStarted))
                {
                    // The platform hierarchy is checked only for an installed, configured platform
                    // newer than 7.0.0; 7.1 qualifies, and 7.0.0 does not.
                    if (SimApplicationContext.Current.ProductListingManager.PlatformInstalledAndConfigured && SimApplicationContext.Current.ProductListingManager.GetPlatfromVersion(SimWizardContext.Current.InstallManager.ComponentsToInstall, false) > new Version(7, 0, 0))
                    {
                        SimWizardContext.Current.ReadinessCheckManager.CheckPlatformHierarchy();
                    }

                    // Without a UI nobody can be asked to approve critical fixes, so they are
                    // applied automatically.
                    SimWizardContext.Current.ReadinessCheckManager.ApplyCriticalFixesAutomatically = SimWizardContext.Current.WizardManager.NonUImode;

                    SimWizardContext.Current.ReadinessCheckManager.BeginPerformInstallReadinessCheck();
                }
            }

            // In non-UI mode with checks required, navigation is left to the completion handler.
            if (!SimWizardContext.Current.InstallManager.ComponentsToInstall.RequireReadinessChecks)
            {
                if(SimWizardContext.Current.WizardManager.NonUImode)
                    this.Manager.Navigate(this, e);
            }
            // In UI mode the step always navigates immediately, while the checks may still be
            // running.
            if (!(SimWizardContext.Current.WizardManager.NonUImode))
            {
                this.Manager.Navigate(this, e);
            }
        }

    }
}
