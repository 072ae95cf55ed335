/*
 * Exposes database preconfiguration, the configured product GUIDs and a refresh of the stored NS
 * credentials to callers that may sit in another AppDomain, since the class derives from
 * MarshalByRefObject and is reached through a proxy. The first two methods forward directly to
 * Database and ProductConfiguration. GetCurrentNSCredentials loads or receives
 * NsConfigureParameters and overwrites its user name and password with the current app identity
 * when both are available. It then lets the web site settings be updated and saves the parameters
 * only if either step changed something.
 */
#region Using

using System;
using System.IO;
using System.Security;
using Alvovio.Installation.Context;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Logging;
using Alvovio.Installation.PlatformInterface;
using Alvovio.Installation.Xml;

#endregion

namespace Alvovio.Installation
{
    [Serializable]
    public class ExportKeysHelper : MarshalByRefObject
    {
        public void PreconfigureDb(string SqlServerName, string DatabaseName, bool UseWindowsAuthentication, string username, string password, int DatabaseTimeout)
        {
            // The bool chooses between Windows and SQL login; username and password are passed
            // through either way.
            Database.PreconfigureDatabase(SqlServerName, DatabaseName, UseWindowsAuthentication ? DbUserType.Windows : DbUserType.SQL, username, password, DatabaseTimeout);
        }

        public Guid[] GetConfiguredProductGuids()
        {
            return ProductConfiguration.GetConfiguredProductGuids();
        }

        public void GetCurrentNSCredentials(NsConfigureParameters nsParams = null)
        {            
            // Callers may pass parameters they already hold; otherwise the saved ones are loaded,
            // and if none can be loaded the method returns without logging anything.
            if (nsParams == null)
            {
                nsParams = NsConfigureParameters.Load();
            }
            if (nsParams == null)
                return;            

            try
            {
                bool nsCredentialsChanged = false;

                Exception nsCredentialsException = null;
                string nsUsername = string.Empty;
                string nsPassword = string.Empty;
                
                // Exceptions from either identity call are kept rather than thrown, so the method
                // can still go on to the web site settings using the cached credentials.
                try
                {
                    nsUsername = PlatformInterface.Utils.GetAppIdentity();
                    nsPassword = PlatformInterface.Utils.GetAppIdentityPassword();                    
                }
                catch (Exception ex) { nsCredentialsException = ex; }
                
                // Both values must be non-empty and no exception raised; otherwise the cached
                // credentials stay untouched.
                if (!string.IsNullOrEmpty(nsUsername) && !string.IsNullOrEmpty(nsPassword) && nsCredentialsException == null)
                {

                    nsParams.NsUserName = nsUsername;

                    // The password is copied into a new SecureString one character at a time and
                    // then made read-only, so any later AppendChar on it would throw.
                    nsParams.NsPassword = new System.Security.SecureString();
                    foreach (char c in nsPassword)
                        nsParams.NsPassword.AppendChar(c);
                    nsParams.NsPassword.MakeReadOnly();

                    nsCredentialsChanged = true;
                }
                else
                {
                    // The message names the exception when one was caught, and otherwise reports
                    // the empty credentials.
                    LogActivity.ReportWarning(
                                nsCredentialsException != null 
                                    ? string.Format("Unable to copy NS credentials to SIM repository. SIM cached credentials will be used. " +
                                                "Exception: {0}", nsCredentialsException.Message) 
                                    : "NS credentials returned an empty username. Using SIM cached NS credentials instead.");
                }

                // This runs even when the credentials were not refreshed, so its own change flag
                // can still trigger a save.
                bool webSiteSettingsChanged = InstallClasses.Utils.Utils.UpdateAlvovioWebSiteSettings(nsParams);

                // Save is skipped when nothing changed, leaving the stored configuration as it
                // was.
                if (nsCredentialsChanged || webSiteSettingsChanged)
                {
                    nsParams.Save();

                    LogActivity.ReportInfo("NS configuration settings copied to SIM configuration repository.");
                }
            }
            catch (FileNotFoundException fnfe)
            {
                // FileNotFoundException is logged only as a warning, since the message treats it
                // as expected while NS is absent or being installed; any other exception is
                // reported as a failure.
                LogActivity.ReportWarning(string.Format("Unable to copy NS credentials and DB configuration/credentials information to SIM repository. " +
                            "SIM cached information will be used. This is normal if NS is not installed, is currently being installed, " +
                            "or was recently installed. Exception: {0}", fnfe.Message));
            }
            catch (Exception ex)
            {
                LogActivity.ReportException("Unable to copy NS credentials and DB configuration/credentials information to SIM repository--SIM cached information will be used.", ex);
            }
        }
    }
}
