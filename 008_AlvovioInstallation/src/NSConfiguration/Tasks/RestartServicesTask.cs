/*
 * Restarts every known service as a serial task: stops them all, waits ten seconds, optionally
 * turns off paused activities, then starts them all.
 */
using System;
using System.Threading;
using Alvovio.Installation.Helpers;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    class RestartServicesTask : SerialTask
    {
        private readonly bool _enableNS;
        public RestartServicesTask(bool enableNS)
        {
            _enableNS = enableNS;
        }

        public override string TaskDescription => UIStrings.RestartingServices;

        protected override async System.Threading.Tasks.Task StartImpl()
        {
            OnStatusChanged(0, UIStrings.Stopping);
            ServicesManager.StopITMSServices();
            OnStatusChanged(50, UIStrings.Waiting);
            Thread.Sleep(TimeSpan.FromSeconds(10));
            if (_enableNS)
            {
                // Runs only when enableNS is true, and between the stop and the start, so it is
                // applied while services are stopped.
                ConfigureNS.SetPauseActivities(false);
            }
            // Progress stays at 50 while starting; completion is signalled afterwards by
            // SerialTask.
            OnStatusChanged(50, UIStrings.Starting);
            ServicesManager.StartITMSServices();
            await TaskExtensions.Completed();
        }
    }
}
