/*
 * A serial task that calls Utils.TriggerNSAgentRegistration with 20, then completes.
 */
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    class RegisterNSAgent : SerialTask
    {
        public override string TaskDescription => UIStrings.RegisteringNSAgent;

        protected override async System.Threading.Tasks.Task StartImpl()
        {
            Utils.TriggerNSAgentRegistration(20);
            await TaskExtensions.Completed();
        }
    }
}
