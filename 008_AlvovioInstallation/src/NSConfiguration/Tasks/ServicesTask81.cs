/*
 * Sets the account the NS services run as, as a step of the serial task sequence, using
 * credentials built for the 8.1 version through the reflection proxy.
 */
using System.Security;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.InstallClasses.Utils;

namespace Alvovio.Installation.NSConfiguration.Tasks
{
    /// <summary>
    /// From 8.1: sets the account the NS services run as, through the reflection proxy.
    /// </summary>
    class ServicesTask81 : SerialTask
    {
        private readonly string _userName;
        private readonly SecureString _password;

        public ServicesTask81(string userName, SecureString password)
        {
            _userName = userName;
            _password = password;
        }

        /// <summary>
        /// The user name fills the description's placeholder, so the step shows which account it
        /// configures.
        /// </summary>
        public override string TaskDescription => string.Format(UIStrings.NS_AppIdentity, _userName);

        protected override async System.Threading.Tasks.Task StartImpl()
        {
            ReflectionProxy.Instance.ConfigureServices(Utils.GetCredentials(_userName, _password, Utils.Smp81Version));
            await TaskExtensions.Completed();
        }
    }
}
