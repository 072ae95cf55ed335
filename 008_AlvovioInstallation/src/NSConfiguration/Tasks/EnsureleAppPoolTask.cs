/*
 * A serial task that checks each listed IIS application pool and starts any pool whose state is
 * not Started.
 */
using System;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    class EnsureleAppPoolTask : SerialTask
    {
        public override string TaskDescription => UIStrings.VerifyAppPool;

        protected override async System.Threading.Tasks.Task StartImpl()
        {
            // Only one pool is listed; adding a name here makes the loop check it too.
            string[] appPools = { "SMP Server AppPool" };
            try
            {
                foreach (var appPool in appPools)
                {
                    LogActivity.ReportInfo("Checking " + appPool + "...");
                    if (AIM_InstallReadinessCheck.IrcIISManagement.GetAppPoolState(appPool) !=
                        AIM_InstallReadinessCheck.IrcIISManagement.AppPoolState.Started)
                    {
                        LogActivity.ReportInfo("Starting " + appPool + "...");
                        AIM_InstallReadinessCheck.IrcIISManagement.StartAppPool(appPool);
                    }
                    LogActivity.ReportInfo("Check for " + appPool + " complete.");
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the remaining checks and is logged. It is not rethrown, so the
                // task still completes without an error.
                LogActivity.ReportException("Failed to verify app pools.", ex);
            }
            await TaskExtensions.Completed();
        }
    }
}
