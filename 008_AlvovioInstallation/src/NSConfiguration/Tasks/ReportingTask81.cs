using System.Security;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    /// <summary>
    /// From 8.1: sets up reporting with the SQL login through the reflection proxy, on the
    /// database the NS is configured with (no server or database name is passed).
    /// </summary>
    class ReportingTask81 : SerialTask
    {
        private readonly string _userName;
        private readonly SecureString _password;

        public ReportingTask81(string userName, SecureString password)
        {
            _userName = userName;
            _password = password;
        }

        public override string TaskDescription => UIStrings.ReportingServer_Configuration;

        protected override async System.Threading.Tasks.Task StartImpl()
        {
            ReflectionProxy.Instance.ConfigureDatabaseReporting(Utils.GetCredentials(_userName, _password, Utils.Smp81Version), null, null);
            await TaskExtensions.Completed();
        }
    }
}
