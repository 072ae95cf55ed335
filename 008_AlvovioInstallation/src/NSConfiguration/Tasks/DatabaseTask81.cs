/*
 * Points the NS at its database as one step of the serial task sequence. The constructor only
 * stores the settings. StartImpl builds credentials for the 8.1 version from the user name and
 * password, then passes them with the server, database and timeout to the reflection proxy in one
 * synchronous call.
 */
using System.Security;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    /// <summary>
    /// From 8.1: points the NS at its database (server, name, timeout in seconds, SQL login),
    /// through the reflection proxy.
    /// </summary>
    class DatabaseTask81 : SerialTask
    {
        private readonly string _server;
        private readonly string _database;
        private readonly int _timeout;
        private readonly string _userName;
        private readonly SecureString _password;

        public DatabaseTask81(string server, string database, int timeout, string userName, SecureString password)
        {
            _server = server;
            _database = database;
            _timeout = timeout;
            _userName = userName;
            _password = password;
        }

        public override string TaskDescription => UIStrings.Database_Configuration;

        protected override async System.Threading.Tasks.Task StartImpl()
        {
            // The task completes only after the proxy call returns, and an exception from that
            // call faults the task.
            ReflectionProxy.Instance.ConfigureDatabase(Utils.GetCredentials(_userName, _password, Utils.Smp81Version), _server, _database, _timeout);
            await TaskExtensions.Completed();
        }
    }
}
