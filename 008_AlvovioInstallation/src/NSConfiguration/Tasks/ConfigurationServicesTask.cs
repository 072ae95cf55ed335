/*
 * A serial task that starts or stops a chosen set of services, by default AeXSvc and W3SVC.
 */
using Alvovio.Installation.Helpers;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    class ConfigurationServicesTask : SerialTask
    {
        private readonly ServicesManager.Service _services;
        private readonly bool _start;

        public ConfigurationServicesTask(bool start, ServicesManager.Service services = ServicesManager.Service.ConfigurationServices)
        {
            _start = start;
            _services = services;
        }

        public override string TaskDescription => _start ? UIStrings.StartingServices : UIStrings.StoppingServices;

        protected override async System.Threading.Tasks.Task StartImpl()
        {
            // The configuration wrappers log failures instead of throwing, so this task completes
            // without an error even when a service fails to start or stop.
            if (_start)
                ServicesManager.StartConfigurationServices(_services);
            else
                ServicesManager.StopConfigurationServices(_services);
            await TaskExtensions.Completed();
        }
    }
}
