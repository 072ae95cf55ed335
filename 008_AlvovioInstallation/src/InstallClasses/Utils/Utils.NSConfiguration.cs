using System;
using System.Globalization;
using System.Security;
using System.ServiceProcess;
using Brareza.NS.Installation;
using Alvovio.Installation.Helpers;
using Alvovio.Installation.Logging;

namespace Alvovio.Installation.InstallClasses.Utils
{
    /// <summary>
    /// The members of Utils that the NS configuration uses: the platform versions its task list
    /// depends on, credentials for the configuration calls, the NS agent registration and the
    /// proxy check after a web-service failure.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// A platform version that could not be found: what ProductListingManager.GetPlatfromVersion
        /// answers when there is no platform.
        /// </summary>
        public static readonly Version SmpUnknownVersion = new Version(0, 0);

        public static readonly Version Smp80Version = new Version(8, 0);

        public static readonly Version Smp81Version = new Version(8, 1);

        /// <summary>
        /// The first platform after 8.0 (8.1): from it on the SQL of every product configuration
        /// is installed before the configurations run, and the configuration tasks are told so.
        /// </summary>
        public static readonly Version SmpPost80Version = new Version(8, 1);

        /// <summary>
        /// The credential for a configuration call: a "domain\user" account is split into its
        /// domain and user name; an account without a domain keeps an empty domain. The platform
        /// version is that of the NS the credential goes to; every supported version takes this form.
        /// </summary>
        public static InstallationCredential GetCredentials(string userName, string password, Version smpVersion)
        {
            string domain = string.Empty;
            string user = userName ?? string.Empty;
            int separator = user.IndexOf('\\');
            if (separator >= 0)
            {
                domain = user.Substring(0, separator);
                user = user.Substring(separator + 1);
            }
            return new InstallationCredential { Domain = domain, UserName = user, Password = password ?? string.Empty };
        }

        public static InstallationCredential GetCredentials(string userName, SecureString password, Version smpVersion)
        {
            return GetCredentials(userName, password == null ? string.Empty : GetPassword(password), smpVersion);
        }

        /// <summary>
        /// The NS agent on the server registers with the NS when its service starts: the service
        /// is restarted and waited for up to the given number of seconds. A failure is logged only.
        /// </summary>
        public static void TriggerNSAgentRegistration(int timeoutSeconds)
        {
            try
            {
                using (var agent = new ServiceController("AeXNSClient"))
                {
                    TimeSpan timeout = TimeSpan.FromSeconds(timeoutSeconds);
                    if (agent.Status != ServiceControllerStatus.Stopped)
                    {
                        agent.Stop();
                        agent.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                    agent.Start();
                    agent.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    LogActivity.ReportInfo("NS agent restarted for registration.");
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException(LogActivity.SEVERITY_WARNING, "Failed to trigger NS agent registration.", ex);
            }
        }

        /// <summary>
        /// Called when a configuration web service cannot be reached: reports the proxy the
        /// installer is set to use, which may stand between it and the NS.
        /// </summary>
        public static void ValidationProxySettingsOnFailure()
        {
            try
            {
                ProxySettings proxy = ProxySettings.Load();
                if (proxy != null && !string.IsNullOrEmpty(proxy.ServerName))
                {
                    LogActivity.ReportWarning(string.Format(CultureInfo.InvariantCulture,
                        "A proxy server is set ({0}:{1}); requests to the NS web services may go through it and fail.", proxy.ServerName, proxy.Port));
                }
                else if (proxy != null && proxy.AutoDetect)
                {
                    LogActivity.ReportWarning("Proxy auto-detection is on; requests to the NS web services may go through a detected proxy and fail.");
                }
            }
            catch (Exception ex)
            {
                LogActivity.ReportException(LogActivity.SEVERITY_WARNING, "Failed to read the proxy settings.", ex);
            }
        }
    }
}
