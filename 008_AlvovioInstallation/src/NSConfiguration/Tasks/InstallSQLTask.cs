/*
 * A serial task that runs the SQL class-node installation for each configuration whose product
 * config file exists, reporting progress per configuration, then stops the reflection proxy
 * server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    class InstallSQLTask : SerialTask
    {
        private readonly IList<ConfigurationInfo> _configurations;
        private readonly bool _installClasses;

        public InstallSQLTask(IList<ConfigurationInfo> configurations, bool installClasses)
        {
            _configurations = configurations;
            _installClasses = installClasses;
        }

        public override string TaskDescription => UIStrings.ConfiguringDatabase;

        protected override async System.Threading.Tasks.Task StartImpl()
        {
            InstallSQL();
            await TaskExtensions.Completed();
        }

        void InstallSQL()
        {
            for (var i = 0; i < _configurations.Count; i++) {
                var productConfigPath = _configurations[i].ProductConfigPath;
                // A missing config file is skipped, but it still advances the progress below.
                if (File.Exists(productConfigPath)) {
                    try {
                        LogActivity.ReportInfo("Processing SQLs from '" + productConfigPath + "'");
                        ReflectionProxy.Instance.InstallSqlClassNodes(productConfigPath, _installClasses);
                    } catch (Exception ex) {
                        LogActivity.ReportException("Failure during SQL configuration:", ex);
                        // The rethrow reaches SerialTask, which passes it to OnCompleted; later
                        // configurations are not processed and StopServer is not reached.
                        throw;
                    }
                }
                // Percent done after this configuration: with 4 configurations, i = 0 gives 25 and
                // i = 3 gives 100.
                OnStatusChanged(100d/_configurations.Count*(i + 1), UIStrings.ConfiguringDatabase);
            }
            // Called once, after every configuration has been processed.
            ReflectionProxy.StopServer();
        }
    }
}
