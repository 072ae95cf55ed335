/*
 * Builds SOAP client proxies for the NS configuration web services and checks that a service
 * answers before it is used. Create<T> fills in the proxy's URL from the root URL, then sets
 * credentials and a timeout. ServiceAvailable builds a proxy only to read its URL and sends a
 * plain request there. On an exception it restarts IIS once and tries again. Any final failure
 * shows a message box to the user and returns false.
 */
using Brareza.NS.Installation;
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;

namespace Alvovio.Installation
{
    internal class WebServiceFactory
    {
        /// <summary>
        /// Each template takes the root URL as {0}; a root R gives R/Brareza/NS/Services/ followed
        /// by the .asmx name.
        /// </summary>
        private const string NSCONFIG_SERVICE_URL      = "{0}/Brareza/NS/Services/NSConfigurationWebService.asmx";
        private const string PRODCONFIG_SERVICE_URL    = "{0}/Brareza/NS/Services/ProductConfigurationWebService.asmx";
        private const string SERVICECONFIG_SERVICE_URL = "{0}/Brareza/NS/Services/ServiceConfigurationWebService.asmx";

        public static T Create<T>(string webServiceRootUrl) where T : SoapHttpClientProtocol
        {
            // T needs a public parameterless constructor; a proxy type not matched below keeps the
            // URL its constructor set.
            T webService = (T) Activator.CreateInstance(typeof(T));
            // The cast goes through SoapHttpClientProtocol because C# rejects a direct cast from T
            // to a concrete proxy class.
            if (webService is NSConfigurationWebServiceProxy)
            {
                ((NSConfigurationWebServiceProxy) (SoapHttpClientProtocol) webService).Url = string.Format(NSCONFIG_SERVICE_URL, webServiceRootUrl);
            }
            else if (webService is ProductConfigurationWebServiceProxy)
            {
                ((ProductConfigurationWebServiceProxy) (SoapHttpClientProtocol) webService).Url = string.Format(PRODCONFIG_SERVICE_URL, webServiceRootUrl);
            }
            else if (webService is ServiceConfigurationWebServiceProxy)
            {
                ((ServiceConfigurationWebServiceProxy) (SoapHttpClientProtocol) webService).Url = string.Format(SERVICECONFIG_SERVICE_URL, webServiceRootUrl);
            }

            // Without an install manager the process's default credentials are used; otherwise the
            // NS user name and password from its configuration parameters.
            webService.Credentials = Alvovio.Installation.Context.WizardProcess.SimWizardContext.Current.InstallManager == null ? CredentialCache.DefaultCredentials : new NetworkCredential(Alvovio.Installation.Context.WizardProcess.SimWizardContext.Current.InstallManager.ConfigParams.NsUserName, Alvovio.Installation.Context.WizardProcess.SimWizardContext.Current.InstallManager.ConfigParams.NsPassword);
            // The setting is unboxed as int and used as the proxy timeout in milliseconds, so it
            // must be stored as an int.
            webService.Timeout = (int)SimRegistry.GetSimSetting(SimConfigurationSetting.ConfigurationWebServiceTimeout);
            return webService;
        }

        public static bool ServiceAvailable<T>(string webServiceRootUrl) where T : SoapHttpClientProtocol
        {
            // Allows at most two attempts: the first exception (counter 0) leads to a retry, and
            // the second (counter 1) ends with false.
            int retryCounter = 0;
            string url = string.Empty;

            while (true)
            {
                try
                {
                    // If Create<T> throws, url keeps its previous value, which is empty on the
                    // first attempt, and the error dialog is then not shown.
                    url = Create<T>(webServiceRootUrl).Url;
                    Alvovio.Installation.Logging.LogActivity.ReportInfo(string.Format("Verifying webservice is available at Url: {0}", url));
                    System.Net.WebRequest request = WebRequest.Create(url);
                    // The probe uses the process's default credentials, not the NS user set on the
                    // proxy.
                    request.Credentials = CredentialCache.DefaultCredentials;
                    request.Timeout = (int) SimRegistry.GetSimSetting(SimConfigurationSetting.ConfigurationWebServiceTimeout);
                    System.Net.ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(ValidateRemoteCertificate);
                    System.Net.HttpWebResponse response = null;
                    try
                    {
                        response = request.GetResponse() as System.Net.HttpWebResponse;
                    }
                    finally
                    {
                        if (response != null)
                            response.Close();
                    }
                    // A non-OK response returns false without a retry; GetResponse throws
                    // WebException for error statuses, so those reach the catch instead.
                    if (response == null || response.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        if (response != null)
                            Alvovio.Installation.Logging.LogActivity.ReportInfo(string.Format("Webservice is not available at Url: {0}: Response returned status code {1}", url, response.StatusCode));
                        else
                            Alvovio.Installation.Logging.LogActivity.ReportInfo(string.Format("Webservice is not available at Url: {0}: Response was null", url));
                        ShowCriticalErrorPopUp(new Exception(UIStrings.ServiceNotAvailable), url);
                        return false;
                    }
                    Alvovio.Installation.Logging.LogActivity.ReportInfo(string.Format("Webservice found at Url: {0}", url));
                    return true;
                }
                catch (Exception ex)
                {
                    Alvovio.Installation.Logging.LogActivity.ReportWarning(string.Format("Exception encountered while verifying webservice: {0}", ex));
                    if (retryCounter++ < 1)
                    {
                        try
                        {
                            // The retry happens whether or not IIS is installed; only the restart
                            // depends on it.
                            if (ConfigureNS.VerifyIISInstalled())
                            {
                                ConfigureNS.RestartIIS();
                                continue;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        catch (Exception ex2)
                        {
                            Alvovio.Installation.Logging.LogActivity.ReportException("Failure trying to restart IIS.", ex2);
                            ShowCriticalErrorPopUp(new Exception(UIStrings.FailedToRestartIIS), url);
                            return false;
                        }
                    }
                    else
                    {
                        Alvovio.Installation.InstallClasses.Utils.Utils.ValidationProxySettingsOnFailure();
                        ShowCriticalErrorPopUp(ex, url);
                        return false;
                    }
                }
            }
        }

        private static void ShowCriticalErrorPopUp(Exception exception, string url)
        {
            // Shows nothing when either argument is missing; the inner exception's message is
            // preferred over the outer one.
            if (exception != null && !string.IsNullOrEmpty(url))
            {
                string strErrMsg = exception.InnerException == null ? exception.Message : exception.InnerException.Message;
                Alvovio.Installation.Context.SimApplicationContext.Current.PromptUser((IPromptDialog) MessageBoxSIM.Create(string.Format(UIStrings.UnableToAccessService, url) + "\r\n\r\n" + strErrMsg + " ", UIStrings.ConfigurationFailed, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
            }
        }

        private static bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors policyErrors)
        {
            // Accepts the certificate when there are no policy errors, or when the IgnoreSslErrors
            // app setting converts to true. A missing setting converts to false, and an unparsable
            // one throws FormatException.
            return policyErrors == System.Net.Security.SslPolicyErrors.None || Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IgnoreSslErrors"]);
        }
    }
}
